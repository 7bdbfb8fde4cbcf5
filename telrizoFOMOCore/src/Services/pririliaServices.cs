/*
 * Pulls video and news listings from the backend and adds them to the local SQLite database. Each
 * public method skips the request when its last successful fetch was less than six hours ago and
 * its table already has rows. Otherwise it asks only for items newer than the newest stored upload
 * date or the highest stored post id. The private fetchers block on the HTTP calls and pass
 * failures to CoreApp.doCatch. They update the LocalStorage timestamp only when the response
 * carries items, so an empty reply lets the next call try again.
 */
using telrizo.FOMO.Core.DTO;
using telrizo.FOMO.DTO;
using telrizo.FOMO.Core.DB;
using PelneVan.DB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace telrizo.FOMO.Core.Services
{
    public class pririliaServices
    {
        public static void GetVideos()
        {
            BaseDBContext_SQLite<DBCtx>.Process(db =>
            {
                // The empty-table check forces a fetch on first run, even when LastGetVideos is
                // recent.
                if ((DateTime.Now - LocalStorage.LastGetVideos).TotalHours < 6
                && db.YTVideos.Count() > 0)
                    return;

                // With no stored videos the cursor is the default DateTime, so the backend is
                // asked from the earliest value. The fetch and the store run inside this callback,
                // so StoreVideos opens its own Process call while this one is still open.
                GetVideos(db.YTVideos.OrderByDescending(p => p.UploadDate).FirstOrDefault()?.UploadDate ?? new DateTime());
            });
        }
        static void GetVideos(DateTime fromThisDate)
        {
            List<YTVideoData> rs = new List<YTVideoData>();
            using (HttpClient httpClient = new HttpClient())
            {
                try
                {
                    string endpoint = ConfigRepo.BACKEND_HTTP_ENDPOINT + @"/content/videos";
                    // The date is JSON-serialized, so the query value includes its quote marks and
                    // is not URL-encoded.
                    endpoint += $"?fromTime=" + JsonConvert.SerializeObject(fromThisDate);
                    // .Result blocks the calling thread until the response arrives.
                    HttpResponseMessage response = httpClient.GetAsync(endpoint).Result;
                    CoreApp.DebugNotify("http", endpoint);
                    if (response.IsSuccessStatusCode)
                    {
                        rs = JsonConvert.DeserializeObject<List<YTVideoData>>(response.Content.ReadAsStringAsync().Result);
                        if (rs?.Count > 0)
                        {
                            StoreVideos(rs);
                            LocalStorage.LastGetVideos = DateTime.Now;
                        }
                    }
                    return;
                }
                catch (HttpRequestException ex)
                {
                    CoreApp.doCatch(ex);
                    return;
                }
                catch (Exception ex)
                {
                    CoreApp.doCatch(ex);
                    return;
                }
            }
        }

        /// <summary>
        /// Adds each received video as a new row and saves once at the end.
        /// </summary>
        static void StoreVideos(List<YTVideoData> rs)
        {
            BaseDBContext_SQLite<DBCtx>.Process(db =>
            {
                foreach (var p in rs)
                {
                    db.YTVideos.Add(DBYTVideo.FromDTO(p));
                }
                db.SaveChanges();
                CoreApp.DebugNotify("StoreVideos", $"{db.YTVideos.Count()}");
            });
        }

        public static void GetNewNewsListing()
        {
            BaseDBContext_SQLite<DBCtx>.Process(db =>
            {
                if ((DateTime.Now - LocalStorage.LastGetNewsListing).TotalHours < 6
                && db.NewsItems.Count() > 0)
                    return;

                // The highest PostId acts as the cursor; it is 0 when no news is stored.
                GetNewNewsListing(db.NewsItems.OrderByDescending(p => p.PostId).FirstOrDefault()?.PostId ?? 0);
            });
        }
        static void GetNewNewsListing(int fromThisPostId)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                try
                {
                    string endpoint = ConfigRepo.BACKEND_HTTP_ENDPOINT + @"/content/news";
                    endpoint += $"?fromThisPostId={fromThisPostId}";
                    HttpResponseMessage response = httpClient.GetAsync(endpoint).Result;
                    CoreApp.DebugNotify("http", endpoint);
                    if (response.IsSuccessStatusCode)
                    {
                        var rs = JsonConvert.DeserializeObject<NewsPackage>(response.Content.ReadAsStringAsync().Result);
                        // A package is stored, and the timestamp advanced, only when HasValue()
                        // returns true.
                        if (rs?.HasValue() == true)
                        {
                            StoreListingResult(rs);
                            LocalStorage.LastGetNewsListing = DateTime.Now;
                        }
                    }
                    return;
                }
                catch (HttpRequestException ex)
                {
                    CoreApp.doCatch(ex);
                    return;
                }
                catch (Exception ex)
                {
                    CoreApp.doCatch(ex);
                    return;
                }
            }
        }

        /// <summary>
        /// Inserts category links, categories and news items in that order, skipping a null section
        /// and any item whose key (PostId and CateId, TermId, or PostId) already has a row, then
        /// saves all of them with one SaveChanges.
        /// </summary>
        static void StoreListingResult(NewsPackage rs)
        {
            BaseDBContext_SQLite<DBCtx>.Process(db =>
            {
                if (rs.CateLinks != null)
                {
                    foreach (var p in rs.CateLinks)
                    {
                        if (!db.NewsCateLinks.Any(t => t.PostId == p.PostId && t.CateId == p.CateId))
                            db.NewsCateLinks.Add(new DBNewsCateLink(p.PostId, p.CateId));
                    }
                }

                if (rs.Cates != null)
                {
                    foreach (var p in rs.Cates)
                    {
                        if (!db.NewsCates.Any(t => t.TermId == p.TermId))
                            db.NewsCates.Add(DBNewsCate.FromDTO(p));
                    }
                }

                if (rs.Listings != null)
                {
                    foreach (var p in rs.Listings)
                    {
                        if (!db.NewsItems.Any(t => t.PostId == p.PostId))
                            db.NewsItems.Add(DBNewsItem.FromDTO(p));
                    }
                }
                db.SaveChanges();
                CoreApp.DebugNotify("StoreListingResult", $"{db.NewsCateLinks.Count()} _ {db.NewsCates.Count()} _ {db.NewsItems.Count()}");
            });
        }
    }
}
