/*
 * Fetches data from the back end over HTTP and keeps it in static fields, using the time of the
 * last successful fetch to decide when to call the server again. The data includes frame names,
 * exchange links, signal configs, calendar data, frame reports, summary reports and refiner sets.
 * For frame reports, _GET_REPORTS downloads trimmed reports and expands them, StoreNewReport saves
 * unseen ones to SQLite, and ReadReportsFromDb reloads the current list. GetNewReportAndNotify
 * runs that download in the background and hands the newly stored reports to NotifyNewReport.
 * GetReportHtml builds HTML models from the reports and marks entries New or Lost. ReportCoins
 * builds coin rows from the summary report and takes bot names from botDic, which GetSignalConfigs
 * fills.
 */
using Central_API.DTO;

using Microsoft.EntityFrameworkCore;

using MsgPack;

using IBot;
using IBot.Data;
using IBot.DTO;

using PelneVan.Core;
using PelneVan.DB;
using telrizo.FOMO.DTO;
using telrizo.FOMO.Core.DTO;
using telrizo.FOMO.Core.DB;
using telrizo.FOMO.Core.UIModels;
using telrizo.FOMO.Core.ViewModels;
using States = telrizo.FOMO.Core.UIModels.States;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using Xamarin.Essentials;

namespace telrizo.FOMO.Core
{
    public class BackEndServices
    {
        #region Frames

        /// <summary>
        /// Null until the first Pull finishes; after that it holds the server's set, the
        /// MsgPack-cached set or an empty set.
        /// </summary>
        static HashSet<string> _frames = null;

        static DateTime lastPull;
        /// <summary>
        /// True when the argument is null, when no pull has yet returned a non-empty set, or when
        /// more than 60 minutes have passed since then; for example, lastPull at 10:00 and now
        /// 11:01 gives 61 &gt; 60, so the frames are pulled again.
        /// </summary>
        static bool needPull(object notNull)
        {
            if (notNull == null)
            {
                return true;
            }
            if (lastPull == default(DateTime))
            {
                return true;
            }
            return (DateTime.Now - lastPull).TotalMinutes > 60d;
        }
        /// <summary>
        /// Blocks on the GET. On success the set is also stored in the MsgPack cache under
        /// "frames", and on a non-success status that cached copy is used instead, or an empty set.
        /// lastPull is set only for a non-empty set, so an empty result makes the next GetFrames
        /// call pull again. An exception goes to doCatch and leaves _frames as it was, which is
        /// null if no pull has completed yet.
        /// </summary>
        static void Pull()
        {
            var RS = new HashSet<string>();
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    HttpResponseMessage frameResponse = client.GetAsync(ConfigRepo.BACKEND_HTTP_ENDPOINT + "/misc/get_frames").Result;
                    if (frameResponse.IsSuccessStatusCode)
                    {
                        var FramesJson = frameResponse.Content.ReadAsStringAsync().Result;
                        RS = JsonConvert.DeserializeObject<HashSet<string>>(FramesJson);
                        MsgPackCacher.TryStore("frames", RS);
                    }
                    else
                    {
                        if (!MsgPackCacher.TryRetrieve<HashSet<string>>("frames", out RS))
                        {
                            RS = new HashSet<string>();
                        }
                    }
                }
                _frames = RS;
                if (_frames.Count > 0)
                {
                    lastPull = DateTime.Now;
                }

            }
            catch (Exception e)
            {
                e.doCatch();
            }
        }
        /// <summary>
        /// Pulls synchronously on the caller's thread when needPull says so, otherwise returns the
        /// set held in memory.
        /// </summary>
        public static HashSet<string> GetFrames()
        {
            if (needPull(_frames))
            {
                Pull();
            }
            return _frames;
        }

        #endregion

        /// <summary>
        /// Time of the last run of GetNewReportAndNotify that passed the throttle; null before the
        /// first call.
        /// </summary>
        private static DateTime? lastGetNewReport = null;

        /// <summary>
        /// Throttles to one run per 15 seconds. The timestamp moves only when true is returned, so
        /// calls that are turned away do not extend the window. For example, a call at 0 s returns
        /// true, one at 10 s returns false, and one at 16 s returns true and restarts the window.
        /// </summary>
        private static bool NeedGetNewReport()
        {
            if (lastGetNewReport == null)
            {
                lastGetNewReport = DateTime.Now;
                return true;
            }
            var between = (DateTime.Now - lastGetNewReport.Value);
            if (between.TotalSeconds < 15)
            {
                return false;
            }
            lastGetNewReport = DateTime.Now;
            return true;
        }
        /// <summary>
        /// NeedGetNewReport is evaluated before test, so even a test call updates the throttle
        /// timestamp. The work runs on Task.Run so the caller is not blocked. In test mode a single
        /// made-up report is passed to NotifyNewReport; otherwise _GET_REPORTS(true) is awaited
        /// through Result inside the background task, which gives only the reports newly stored in
        /// the database.
        /// </summary>
        public static void GetNewReportAndNotify(bool test = false)
        {
            if (!NeedGetNewReport() && !test)
            {
                return;
            }

            CoreApp.DebugNotify("GetNewReportAndNotify from FBase", DateTime.Now.Ticks.ToString());

            Task.Run(() =>
            {
                BaseDBContext_SQLite<DBCtx>.Process((DBCtx db) =>
                {
                    var now2 = DateTime.Now;
                    List<DBFrameReport> newReports;
                    if (test)
                    {

                        newReports = new List<DBFrameReport>()
                        {
                            DBFrameReport.FromDTO(new FrameReportData(){
                                DataTime = now2,
                                DataType = default(IBot.Data.DataType),
                                ReportTime = now2,
                                UserID = -1,
                                MarketReports = new MarketReportData[]{
                                     new MarketReportData(){PairName="ADA / BTC",
                                         SignalReports = new SignalReportData[]{ new SignalReportData(){ SignalConfigName="Danky kang",
                                             Exchanges=new string[]{"btx","bnc"} } }}}
                            })
                        };

                    }
                    else
                    {
                        newReports = _GET_REPORTS(true).Result;
                    }
                    NotifyNewReport(db, newReports);

                });

            });
        }
        /// <summary>
        /// When there are reports and the frame signals view model exists and is active, the
        /// reports are inserted on the UI thread and no notification is posted. Otherwise, unless
        /// muted, one local notification is posted for each report, and an empty list posts
        /// nothing.
        /// </summary>
        internal static void NotifyNewReport(DBCtx db, List<DBFrameReport> setNotifications)
        {
            if (setNotifications.Count() > 0 &&
            Sub_FrameSignalsVM.Singleton != null &&
            Sub_FrameSignalsVM.Singleton.IsActive)
            {
                CoreApp.DoInUIThread(() =>
                {
                    Sub_FrameSignalsVM.Singleton.Insert(setNotifications);
                });
            }
            else
            {

                if (LocalStorage.Mute)
                {
                    return;
                }
                var needNoti = false;
                foreach (var noti in setNotifications)
                {
                    // The market reports decoded from this report; their count also goes into the
                    // notification title.
                    var repo = noti.GetMarketReportContent();
                    string exchs = ".....";
                    // A set, so an exchange named by several markets or signals appears once; for
                    // example, signals with btx, bnc and bnc give "btx; bnc".
                    var allExchanges = new HashSet<string>();
                    try
                    {
                        foreach (var rp in repo)
                        {
                            foreach (var sre in rp.SignalReports)
                            {
                                foreach (var e in sre.Exchanges)
                                {
                                    allExchanges.Add(e);
                                }
                            }
                        }
                        // If walking the reports throws, exchs stays "....." and the error is
                        // shown as a toast, and the notification is still posted.
                        exchs = String.Join("; ", allExchanges);
                    }
                    catch (Exception e) { CoreApp.DoToastNoti(e); }

                    // One notification per report. The title is the data type followed by the
                    // number of markets, e.g. "M5 (3)".
                    CoreApp.LocalNotify($"{(DataType)noti.DataType} ({repo.Length})", exchs, id: noti.DataType, LocalNotifyingPurpose.ProcessingIndicator_Technical);
                }
                if (needNoti)
                {
                    CoreApp.LocalNotify("...and other notifications", "open to see more...",
                        id: 0, LocalNotifyingPurpose.ProcessingIndicator_Technical);
                }
            }
        }
        #region ExchangeLinks
        /// <summary>
        /// Starts at DateTime.MinValue, so the first call is always past the refresh interval.
        /// </summary>
        static DateTime LastGetExchangeLinksTime;
        static ExchangeLinkDTO[] LastGotExchangeLinks = new ExchangeLinkDTO[] { };
        /// <summary>
        /// Uses the same 120-second interval as the signal configs and calendar data. The timestamp
        /// changes only after a successful response, so a failed request is tried again on the next
        /// call. When offline, or on a failed response, the last array is returned, which is empty
        /// until a fetch succeeds.
        /// </summary>
        public static ExchangeLinkDTO[] GetExchangeLinks()
        {
            if ((DateTime.Now - LastGetExchangeLinksTime).TotalSeconds < REFRESH_INTERVAL_SECONDS)
            {
                return LastGotExchangeLinks;
            }
            if (!CoreApp.HasNetwork())
            {
                return LastGotExchangeLinks;
            }
            using (HttpClient client = new HttpClient())
            {
                var get = ConfigRepo.BACKEND_HTTP_ENDPOINT + "/misc/get_exchange_links";
                CoreApp.DebugNotify("http", get);
                var result = client.GetAsync(get).Result;
                if (result.IsSuccessStatusCode)
                {
                    var res = result.Content.ReadAsStringAsync().Result;
                    LastGetExchangeLinksTime = DateTime.Now;
                    LastGotExchangeLinks = JsonConvert.DeserializeObject<ExchangeLinkDTO[]>(res);
                    return LastGotExchangeLinks;
                }
                return LastGotExchangeLinks;
            }
        }
        #endregion

        #region Bot

        /// <summary>
        /// Seconds during which GetExchangeLinks, GetSignalConfigs and GetCoinMarketCalDTO return
        /// their cached value without a request.
        /// </summary>
        static int REFRESH_INTERVAL_SECONDS = 120;

        static DateTime LastGetBotsTime;
        static SignalConfigData[] _lastGotSignals = new SignalConfigData[] { };

        /// <summary>
        /// Maps a signal config Id to its config. It is rebuilt whenever LastGotSignals is set, and
        /// ReportCoins reads it to name bots.
        /// </summary>
        public static Dictionary<long, SignalConfigData> botDic = new Dictionary<long, SignalConfigData>();

        /// <summary>
        /// The setter replaces the array first and then rebuilds botDic. If ToDictionary throws,
        /// for example on a repeated Id or a null array, the error goes to doCatch and botDic keeps
        /// its earlier contents while the array has already changed.
        /// </summary>
        static SignalConfigData[] LastGotSignals
        {
            get { return _lastGotSignals; }
            set
            {
                _lastGotSignals = value;
                try
                {
                    botDic = _lastGotSignals.ToDictionary(p => p.Id, p => p);
                }
                catch (Exception e)
                {
                    e.doCatch();
                }
            }
        }
        /// <summary>
        /// The time check comes before userId is looked at, so within the window the cached array
        /// is returned whatever userId is passed. A null userId falls back to the stored user, and
        /// zero or a negative value falls back to the public user. The request posts the credential
        /// and user id. Any exception is swallowed, and the previous array is returned.
        /// </summary>
        public static async Task<SignalConfigData[]> GetSignalConfigs(long? userId = null)
        {
            var now = DateTime.Now;
            var between = (now - LastGetBotsTime);
            if (between.TotalSeconds < REFRESH_INTERVAL_SECONDS)
            {
                return LastGotSignals;
            }
            if (!CoreApp.HasNetwork())
            {

                return LastGotSignals;
            }
            userId = userId ?? LocalStorage.StoredUserID;
            if (userId <= 0)
            {
                userId = CoreApp.PUBLIC_USERID;
            }
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    var get = ConfigRepo.BACKEND_HTTP_ENDPOINT;
                    get += $"/signal_configs/get_by_user_id";
                    var rq = new RequestData<long>(LocalStorage.CredentialID, userId.Value);
                    CoreApp.DebugNotify("http", string.Join("; ", new string[] { get, JsonConvert.SerializeObject(rq?.Data) }));
                    var result = await client.PostAsync(get, rq.ToHttpStringContent());
                    if (result.IsSuccessStatusCode)
                    {
                        var res = await result.Content.ReadAsStringAsync();
                        LastGetBotsTime = DateTime.Now;
                        LastGotSignals = JsonConvert.DeserializeObject<SignalConfigData[]>(res);
                    }
                }
                catch (Exception) { }
                // Reached on success, failure or exception; the timestamp only advanced if the
                // response succeeded.
                return LastGotSignals;
            }
        }

        #endregion

        #region Report Data

        /// <summary>
        /// Last list built by GetReportHtml; returned as-is when a caller accepts the cache.
        /// </summary>
        static System.Collections.Generic.List<FrameReportHtml> Cache_htmls = null;
        /// <summary>
        /// An empty or null report list returns a fresh empty list and leaves Cache_htmls as it
        /// was. DIC keeps, for each data type, its first report together with the index just after
        /// it. ReadReportsFromDb orders reports newest first, so for lists from there that first
        /// report is the newest one. For example, types [M5, H1, M5] give M5 → (1, html0) and H1 →
        /// (2, html1).
        /// </summary>
        public static async Task<List<FrameReportHtml>> GetReportHtml(bool accept_cache = false)
        {
            if (accept_cache)
            {
                if (Cache_htmls != null)
                {
                    return Cache_htmls;
                }
            }
            var reports = await _GET_REPORTS(false);
            if (reports == null || reports.Count == 0)
            {
                return new List<FrameReportHtml>();
            }
            var DIC = new Dictionary<string, (int, FrameReportHtml)>();
            Cache_htmls = new List<FrameReportHtml>();
            foreach (var rp in reports)
            {
                var html = new FrameReportHtml(rp.ToDTO());
                Cache_htmls.Add(html);
                if (!DIC.ContainsKey(html.dataType))
                {
                    DIC[html.dataType] = (Cache_htmls.Count, html);
                }
            }
            CompareReportHtmls(DIC, Cache_htmls.ToList());
            return Cache_htmls;
        }
        /// <summary>
        /// Each type's newest report is marked New, then the scan starts at its stored index to
        /// find the next report of the same type and compares the two. Continuing the example, M5
        /// skips index 1 (H1) and compares html0 with html2, while H1 finds no later H1 and is only
        /// marked New.
        /// </summary>
        static void CompareReportHtmls(Dictionary<string, (int, FrameReportHtml)> DIC, List<FrameReportHtml> htmls)
        {
            foreach (var v in DIC.Values)
            {
                v.Item2.State = States.New;
                for (int i = v.Item1; i < htmls.Count; i++)
                {
                    if (htmls[i].dataType == v.Item2.dataType)
                    {
                        CompareReportHtml(v.Item2, htmls[i]);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Keys only in the newer report are marked New on its entries, and keys only in the older
        /// report are marked Lost on the older report's entries. Keys found in both keep their
        /// state. The returned summary string is not used by CompareReportHtmls.
        /// </summary>
        static string CompareReportHtml(FrameReportHtml neww, FrameReportHtml last)
        {
            var newKeys = new HashSet<string>(neww.DIC.Keys);
            var lastKeys = new HashSet<string>(last.DIC.Keys);
            var nks = newKeys.Except(lastKeys).ToArray();
            var olks = lastKeys.Except(newKeys).ToArray();
            foreach (var nk in nks)
            {
                neww.DIC[nk].State = States.New;
            }
            foreach (var ok in olks)
            {
                last.DIC[ok].State = States.Lost;
            }
            return $"{neww.reportTime} : {last.reportTime} : {nks?.Length ?? -1} : {olks?.Length ?? -1}";
        }


        /// <summary>
        /// Set by StoreNewReport after each save; it opens the 30-second window in which
        /// _GET_REPORTS returns TodaysReports without a request.
        /// </summary>
        static DateTime lastPullFrameReports = default(DateTime);
        /// <summary>
        /// Reports held in memory; ReadReportsFromDb fills it on a normal fetch, or it is built
        /// from the response in debug mode.
        /// </summary>
        static List<DBFrameReport> TodaysReports = new List<DBFrameReport>();

        public static async Task<List<DBFrameReport>> _GET_REPORTS(bool newOnly, bool debug = false)
        {

            // When offline, stored reports stand in for the network if nothing is in memory; else
            // the memory list is kept, and a caller asking for new reports only gets none.
            if (!CoreApp.HasNetwork())
            {
                if (TodaysReports.Count == 0) return ReadReportsFromDb();
                return newOnly ? new List<DBFrameReport>() : TodaysReports;
            }
            // For 30 seconds after a store, the cached list is returned to callers not asking for new reports only.
            if (!newOnly && lastPullFrameReports != default(DateTime))
            {
                if ((DateTime.Now - lastPullFrameReports).TotalSeconds < 30)
                {
                    return TodaysReports;
                }
            }

            // Cleared before the request, so it stays empty if the request fails or throws.
            TodaysReports = new List<DBFrameReport>();

            // Only zero is replaced with the public user here; debug uses a fixed user id instead
            // of the stored one.
            var userId = debug ? 5579156239617297L : LocalStorage.StoredUserID;
            if (userId == 0)
            {
                userId = CoreApp.PUBLIC_USERID;
            }
            FrameReportData[] newReportData = new FrameReportData[] { };
            FrameReportDataTrimmed[] newReportDataTrimmed = new FrameReportDataTrimmed[] { };
            List<DBFrameReport> newReports = new List<DBFrameReport>();

            using (HttpClient client = new HttpClient())
            {
                CoreApp.DebugToast("Get new Report");
                var get = ConfigRepo.BACKEND_HTTP_ENDPOINT;
                get += "/reports/get_frame_reports2";
                get += $"?userId={userId}";
                get += $"&product={(int)ConfigRepo.Product}";
                // Debug leaves the date at DateTime.MinValue, so the request asks for everything.
                var date = default(DateTime);
                if (!debug)
                {
                    date = LocalStorage.LastestBotReportTime;
                    if (date == default(DateTime))
                    {
                        date = (DateTime.UtcNow).Date;
                    }
                }
                // The value is truncated to a UTC date, so the request always starts at a
                // midnight. After a successful fetch LastestBotReportTime is now, so the next
                // fetch again starts at today's UTC midnight and the server sends today's reports
                // again; StoreNewReport's ID check keeps them from being stored twice.
                get += $"&fromTime={JsonConvert.SerializeObject(date.ToUniversalTime().Date)}";
                CoreApp.DebugNotify("http", get);
                var result = await client.GetAsync(get);
                if (result.IsSuccessStatusCode)
                {
                    newReportDataTrimmed = JsonConvert.DeserializeObject<FrameReportDataTrimmed[]>(result.Content.ReadAsStringAsync().Result);
                    newReportData = FrameReportDataTrimmed.ToFull(newReportDataTrimmed);

                    // newReports holds only reports whose ID was not yet in the database.
                    // TodaysReports is reloaded from the database only when the response held any
                    // reports; an empty response leaves it empty.
                    newReports = debug ? new List<DBFrameReport>() : StoreNewReport(newReportData);
                    TodaysReports = (newReportData?.Length ?? 0) > 0 ? ReadReportsFromDb() : new List<DBFrameReport>();

                    LocalStorage.LastestBotReportTime = DateTime.UtcNow;
                }
                else
                {
                    TodaysReports = new List<DBFrameReport>();
                }
            }
            if (debug)
            {
                // Debug skips the database, so the memory list is built straight from the
                // response.
                TodaysReports = newReportData.Select(p => DBFrameReport.FromDTO(p)).ToList();
            }
            return newOnly ? newReports : TodaysReports;
        }
        /// <summary>
        /// Each report is added only if no stored row has its ID, and the rows are saved together
        /// in one SaveChanges call. The returned list holds just the rows added in this call.
        /// lastPullFrameReports is set even when nothing new was added.
        /// </summary>
        private static List<DBFrameReport> StoreNewReport(FrameReportData[] setNotifications)
        {
            var RS = new List<DBFrameReport>();
            BaseDBContext_SQLite<DBCtx>.Process((DBCtx db) =>
            {
                foreach (var frd in setNotifications)
                {
                    if (!db.FrameReports.Any(p => p.ID == frd.ID))
                    {
                        var dbFrd = DBFrameReport.FromDTO(frd);
                        db.FrameReports.Add(dbFrd);
                        RS.Add(dbFrd);
                    }
                }
                db.SaveChanges();
            });
            lastPullFrameReports = DateTime.Now;
            return RS;
        }
        /// <summary>
        /// Starts at today's UTC midnight, or at DateTime.MinValue in debug mode, and moves the
        /// limit back one hour while no report is at or after it. For example, if the latest report
        /// is 20 hours before midnight, the limit steps back 20 times before it includes it. The
        /// empty-table check ends the loop when there is nothing to find. The result is ordered
        /// newest first.
        /// </summary>
        static List<DBFrameReport> ReadReportsFromDb()
        {
            var RS = new List<DBFrameReport>();
            BaseDBContext_SQLite<DBCtx>.Process((DBCtx db) =>
            {
                var timeLimit = DateTime.UtcNow.Date;
                if (LocalStorage.Debug)
                {
                    timeLimit = default(DateTime);
                }
                int count = 0;
                while (count == 0)
                {
                    count = db.FrameReports.Count(p => p.ReportTime >= timeLimit);
                    if (count == 0)
                    {
                        if (!db.FrameReports.Any()) break;
                        timeLimit = timeLimit.AddHours(-1);// try and try again
                    }
                }
                RS = db.FrameReports.Where(p => p.ReportTime >= timeLimit).OrderByDescending(p => p.ReportTime).ToList();
            });
            return RS;
        }

        /// <summary>
        /// Base and exchange names are upper-cased before they are used as keys. The summary report
        /// is fetched by blocking on _PULL_REPORT_. Each coin × base × exchange combination whose
        /// bot filters intersect selectedBots gives one row with M5, H1 and D1 prices; for example,
        /// 2 coins, 1 base and 2 exchanges give at most 4 rows. Bot points for each interval are
        /// then added to the row.
        /// </summary>
        public static List<UICoinReportDetailed> ReportCoins(bool firstPull, bool needCheckBots,
            HashSet<long> selectedBots,
            HashSet<string> baseCs,
            HashSet<string> exchs)
        {
            baseCs = new HashSet<string>(baseCs.Select(p => p.ToUpper()));
            exchs = new HashSet<string>(exchs.Select(p => p.ToUpper()));
            var report = _PULL_REPORT_(firstPull, LocalStorage.StoredUserID).Result;
            if (report?.Summary?.Data == null)
            {
                CoreApp.DoToast("can't get report");
                return new List<UICoinReportDetailed>();
            }
            var RS = new List<UICoinReportDetailed>();
            var coins = report.Summary.Data.Keys.ToList();
            CoreApp.DebugToast($"got data: {coins?.Count ?? 0}");
            foreach (var cn in coins)
            {
                foreach (var bs in baseCs)
                {
                    foreach (var x in exchs)
                    {
                        CoinSummary summary = report.Summary.Data[cn];
                        var filters = summary.GetFilters(x, bs);
                        filters = filters.Where(p => selectedBots.Contains(p)).ToArray();
                        if (filters.Length == 0)
                        {
                            continue;
                        }
                        var coinbaseExchCombinedUI = new UICoinReportDetailed(cn, bs, x,
                                summary.GetPrice(x, bs, DataType.M5),
                                summary.GetPrice(x, bs, DataType.H1),
                                summary.GetPrice(x, bs, DataType.D1),
                                summary.GetHighestSatisfiedInterval(x, bs),
                                summary.GetHighestSatisfiedIntervalPoint(x, bs),
                                summary.Bases,
                                summary.Exchanges);
                        RS.Add(coinbaseExchCombinedUI);
                        foreach (var fi in filters)
                        {
                            var v = summary.GetPoint(x, bs, fi, Monitorable.M5);
                            var v1 = summary.GetPoint(x, bs, fi, Monitorable.H1);
                            var v2 = summary.GetPoint(x, bs, fi, Monitorable.D1);

                            // Bots missing from botDic, such as when GetSignalConfigs has not run
                            // yet, are shown as "?" followed by their id.
                            var nameOfBot = botDic.ContainsKey(fi) ? botDic[fi].Name : "?" + fi;

                            coinbaseExchCombinedUI.AddUIBotEntries(fi, nameOfBot,
                                    v,
                                    v1,
                                    v2
                                );
                            // Called after each bot is added, so the row's averages are correct
                            // once the last bot has been added.
                            coinbaseExchCombinedUI.FindAvg();
                        }
                    }
                }
            }
            return RS;
        }

        #endregion

        #region SumReports
        /// <summary>
        /// On a first pull, the MsgPack-cached summary is returned if it has any coin data, without
        /// a network request. Otherwise the result is null when offline or on a failed response. A
        /// null, zero or negative userId falls back to the public user. A response with an empty
        /// summary is returned but not cached, so it does not replace a useful cached copy.
        /// </summary>
        static async Task<SumReportData> _PULL_REPORT_(bool firstPull, long? userId = null)
        {
            if (firstPull)
            {
                
                var stored = default(SumReportData);
                if (MsgPackCacher.TryRetrieve("SumReportData", out stored) && stored != null)
                {
                    if (stored.Summary?.Data?.Count > 0)
                    {
                        return stored;
                    }
                }
            }
            if (!CoreApp.HasNetwork())
            {
                return null;
            }
            if (userId == null || userId <= 0)
            {
                userId = CoreApp.PUBLIC_USERID;
            }


            using (HttpClient client = new HttpClient())
            {
                var get = ConfigRepo.BACKEND_HTTP_ENDPOINT;
                get += "/reports/get_sum_product";
                get += $"?userId={userId}";
                get += $"&product={(int)ConfigRepo.Product}";
                HttpResponseMessage responseBody = null;
                CoreApp.DebugNotify("http", get);
                responseBody = await client.GetAsync(get);
                if (responseBody.IsSuccessStatusCode)
                {
                    var res = JsonConvert.DeserializeObject<SumReportData>(responseBody.Content.ReadAsStringAsync().Result);
                    if (res != null && res.Summary?.Data?.Count > 0)
                    {
                        MsgPackCacher.TryStore("SumReportData", res);
                    }
                    return res;
                }
                else
                {

                    return null;
                }
            }
        }
        #endregion

        #region CoinMarketCal
        /// <summary>
        /// Starts at DateTime.MinValue, so the first call always sends a request.
        /// </summary>
        static DateTime LastGetCoinMarketCalDTOTime;
        static CoinMarketCalDTO LastGotCoinMarketCalDTO = new CoinMarketCalDTO();
        /// <summary>
        /// Follows the same cache, interval and offline rules as GetExchangeLinks. The result is a
        /// single object, and it starts as an empty new instance.
        /// </summary>
        public static CoinMarketCalDTO GetCoinMarketCalDTO()
        {
            if ((DateTime.Now - LastGetCoinMarketCalDTOTime).TotalSeconds < REFRESH_INTERVAL_SECONDS)
            {
                return LastGotCoinMarketCalDTO;
            }
            if (!CoreApp.HasNetwork())
            {
                return LastGotCoinMarketCalDTO;
            }
            using (HttpClient client = new HttpClient())
            {
                var get = ConfigRepo.BACKEND_HTTP_ENDPOINT + "/misc/get_coin_market_cal";
                CoreApp.DebugNotify("http", get);
                var result = client.GetAsync(get).Result;
                if (result.IsSuccessStatusCode)
                {
                    var res = result.Content.ReadAsStringAsync().Result;
                    LastGetCoinMarketCalDTOTime = DateTime.Now;
                    LastGotCoinMarketCalDTO = JsonConvert.DeserializeObject<CoinMarketCalDTO>(res);
                    return LastGotCoinMarketCalDTO;
                }
                return LastGotCoinMarketCalDTO;
            }
        }
        #endregion

        /// <summary>
        /// Returns an empty list when offline or on a non-success status. Exceptions from the
        /// request itself are not caught here and reach the caller.
        /// </summary>
        public static async Task<List<RefinerSetData>> GetRefinerSets()
        {
            var RS = new List<RefinerSetData>();
            if (CoreApp.HasNetwork())
            {
                using (HttpClient client = new HttpClient())
                {
                    var get = ConfigRepo.BACKEND_HTTP_ENDPOINT;
                    get += "/refiners/get_by_user_id";
                    get += "?user_id=" + LocalStorage.StoredUserID;
                    var result = await client.GetAsync(get);
                    if (result.IsSuccessStatusCode)
                    {
                        RS = JsonConvert.DeserializeObject<List<RefinerSetData>>(await result.Content.ReadAsStringAsync());
                    }
                }
            }
            return RS;
        }
        /// <summary>
        /// Posts the client's refiner sets and returns the server's reply. The body is parsed
        /// whatever the status code, and a parse error goes to doCatch and leaves the empty array.
        /// Exceptions from PostAsync are not caught and reach the caller.
        /// </summary>
        public static async Task<RefinerSetData[]> SyncRefiners(RefinerSetData[] datas)
        {
            var RS = new RefinerSetData[] { };
            if (CoreApp.HasNetwork())
            {
                using (HttpClient client = new HttpClient())
                {
                    var get = ConfigRepo.BACKEND_HTTP_ENDPOINT + "/refiners/sync_with_client";
                    CoreApp.DebugNotify("http", get);
                    var result = await client.PostAsync(get, datas.ToHttpStringContent());
                    try
                    {
                        RS = JsonConvert.DeserializeObject<RefinerSetData[]>(await result.Content.ReadAsStringAsync());
                        CoreApp.DebugNotify("SyncRefiners " + DateTime.Now.ToShortTimeString(), string.Join("\n", RS?.Select(p => p.Name) ?? new string[0]));
                    }
                    catch (Exception e) { e.doCatch(); }
                }
            }
            return RS;
        }
    }
}
