// Stand-in for the content the servers hand out, read from the data files on each request: the market
// feed IBot's Operator pulls (/{type}.txt), the exchange list feed (/exchanges.json), the backend's
// /misc/* and /content/* routes and the signal server's /hints/list.
using Central_API.DTO;
using IBot;
using IBot.Data;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TELTATIX.DTO;
using telrizo.FOMO.Core.DTO;
using telrizo.FOMO.DTO;

namespace FomoServer
{
    internal static class Content
    {
        /// <summary>
        /// data/feed.txt in TELTATIX's text form, timed as a live feed: list and report time now, data
        /// time now for the "now" feed and the open of the current session for a frame's feed.
        /// </summary>
        internal static IEnumerable<MarketReport> Feed(Server s, DataType type)
        {
            var now = DateTime.UtcNow;
            now = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
            Operator.TryGetSessionStart(now, type, out var open);
            foreach (var line in File.ReadAllLines(s.File("feed.txt")))
            {
                var r = MarketReport.Parse(line.Trim());
                if (r == null) continue;
                r.ListTime = now;
                r.DataTime = open;
                r.ReportTime = now;
                yield return r;
            }
        }

        /// <summary>A JSON text as a time to compare with; "" or bad text gives DateTime.MinValue.</summary>
        internal static DateTime Time(string json)
        {
            if (string.IsNullOrEmpty(json)) return DateTime.MinValue;
            json = json.Replace(' ', '+');   // a '+' of an offset arrives as a space
            try { return JsonConvert.DeserializeObject<DateTime>(json.StartsWith("\"") ? json : "\"" + json + "\""); }
            catch (JsonException) { return DateTime.MinValue; }
        }

        public static void Map(WebApplication app, Server s)
        {
            app.MapGet("/{type}.txt", (string type) =>
                Enum.TryParse<DataType>(type, out var t) && Enum.IsDefined(t) && t.ToString() == type
                    ? Results.Text(string.Join("\n", Feed(s, t)), "text/plain") : Results.NotFound());
            app.MapGet("/exchanges.json", () => Server.Json(s.Load<ExchangeData[]>("exchanges.json")));
            app.MapGet("/misc/get_frames", () => Server.Json(new HashSet<string>(
                Feed(s, DataType.now).SelectMany(r => r.Frames ?? new List<FrameReport>()).Select(f => f.Frame.ToUpperInvariant()))));
            app.MapGet("/misc/get_exchange_links", () => Server.Json(s.Load<ExchangeLinkDTO[]>("exchange_links.json")));
            app.MapGet("/misc/get_coin_market_cal", () => Server.Json(s.Load<CoinMarketCalDTO>("calendar.json")));
            app.MapGet("/content/videos", (HttpContext c) =>
            {
                var from = Time(Server.Q(c, "fromTime"));
                return Server.Json(s.Load<YTVideoData[]>("videos.json").Where(v => v.UploadDate > from).OrderByDescending(v => v.UploadDate).ToList());
            });
            app.MapGet("/content/news", (HttpContext c) =>
            {
                var from = Server.QLong(c, "fromThisPostId");
                var all = s.Load<NewsPackage>("news.json");
                var posts = (all.Listings ?? new NewsListingData[0]).Where(p => p.PostId > from).ToArray();
                var links = (all.CateLinks ?? new NewsCateLinkData[0]).Where(l => posts.Any(p => p.PostId == l.PostId)).ToArray();
                return Server.Json(new NewsPackage { Listings = posts, CateLinks = links, Cates = posts.Length == 0 ? new NewsCateData[0] : all.Cates });
            });
            // Signal server: hints for a valid session credential only.
            app.MapPost("/hints/list", async c =>
            {
                var req = await Server.Body<RequestDataBlank>(c);
                var res = s.Accounts.CheckCredential(req?.CredentialID)
                    ? APIResponseData<HintData[]>.OK(s.Load<HintData[]>("hints.json").OrderByDescending(h => h.CreatedOn).ToArray())
                    : APIResponseData<HintData[]>.InvalidCredential(new HintData[0]);
                await Server.Json(res).ExecuteAsync(c);
            });
        }
    }
}
