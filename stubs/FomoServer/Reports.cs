// Stand-in for the backend's signal routes (/signal_configs/*, /reports/*): the project's own IBot
// Operator watches the stand-in's market feed with the signal configs of data/signal_configs.json as
// filters; the coin summary and the frame signal reports are made from what it finds.
using IBot;
using IBot.Data;
using IBot.DTO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Central_API.DTO;
using telrizo.FOMO.DTO;

namespace FomoServer
{
    internal static class Reports
    {
        /// <summary>The intervals and prices the app's summary table reads.</summary>
        static readonly Monitorable[] Intervals = { Monitorable.M5, Monitorable.H1, Monitorable.D1 };
        static readonly DataType[] PriceTypes = { DataType.M5, DataType.H1, DataType.D1 };
        const string Tag = "fomo-config:";

        static Server current;
        static bool subscribed;
        /// <summary>Filters set last, with the config id each stands for (its tag).</summary>
        static readonly List<(Filter Filter, long Id)> set = new List<(Filter, long)>();
        static readonly List<FrameReportDataTrimmed> frames = new List<FrameReportDataTrimmed>();

        /// <summary>IBot's cache, kept in memory.</summary>
        class MemoryCache : ICacheProvider
        {
            readonly ConcurrentDictionary<string, byte[]> d = new ConcurrentDictionary<string, byte[]>();
            public bool TryStore(string name, byte[] data) { d[name] = data; return true; }
            public bool TryRetrieve(string name, out byte[] data) => d.TryGetValue(name, out data);
            public bool TryRemove(string name) => d.TryRemove(name, out _);
        }

        /// <summary>Points IBot's feed at this server and starts the Operator once per process.</summary>
        public static void Start(Server s)
        {
            lock (set)
            {
                current = s;
                Operator.MarketFeedAddress = s.BaseAddress + "/";
                Configs();
                if (!subscribed) Operator.DataUpdated += OnDataUpdated;
                subscribed = true;
                if (Operator.Started) return;
                Operator.MonitoringIntervals = Intervals;
                Operator.Start(new MemoryCache());
            }
        }

        /// <summary>
        /// The signal configs (every user gets the public ones), each set as a filter on the "now"
        /// feed and on the frames named in NotificationWith ("M5,H1"); filters of configs gone from
        /// the file are unset.
        /// </summary>
        static SignalConfigData[] Configs()
        {
            var configs = current.Load<SignalConfigData[]>("signal_configs.json");
            lock (set)
            {
                var now = new List<(Filter, long)>();
                foreach (var c in configs.Where(c => !string.IsNullOrWhiteSpace(c.Condition)))
                {
                    var types = (c.NotificationWith ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(n => Enum.TryParse<DataType>(n.Trim(), true, out var t) ? t : DataType.now).Append(DataType.now).Distinct();
                    foreach (var t in types)
                    {
                        var f = Operator.Set(c.Condition, t, Tag + c.Id);
                        if (f != null) now.Add((f, c.Id));
                    }
                }
                foreach (var old in set.Where(o => !now.Any(n => n.Item1 == o.Filter && n.Item2 == o.Id)))
                    Operator.Unset(old.Filter, Tag + old.Id);
                set.Clear();
                set.AddRange(now);
            }
            return configs;
        }

        /// <summary>A frame's session closed: one report of the markets whose configs hold on that frame.</summary>
        static void OnDataUpdated(DataUpdatedEventArgs e) => Frame(e.DataType, e.UpdatedSessionCloseTime);

        /// <summary>Makes the frame report of <paramref name="type"/> for the session opened at <paramref name="open"/>; false when no market holds.</summary>
        internal static bool Frame(DataType type, DateTime open)
        {
            var pairs = new Dictionary<string, Dictionary<long, string[]>>();
            lock (set)
            {
                var markets = Operator.Map(type);
                foreach (var g in set.Where(x => x.Filter.DataType == type).GroupBy(x => x.Id))
                    foreach (var byPair in markets.Where(m => g.Any(x => x.Filter.IsSatisfied(m))).GroupBy(m => m.Coin + "/" + m.Base))
                    {
                        if (!pairs.ContainsKey(byPair.Key)) pairs[byPair.Key] = new Dictionary<long, string[]>();
                        pairs[byPair.Key][g.Key] = byPair.Select(m => m.Exchange).Distinct().OrderBy(x => x).ToArray();
                    }
            }
            if (pairs.Count == 0) return false;
            open = DateTime.SpecifyKind(open, DateTimeKind.Utc);
            lock (frames)
            {
                // One report per frame and session: the id follows from both, so it stays the same after a restart.
                long id = (long)(open - DateTime.UnixEpoch).TotalSeconds * 16 + (int)type;
                frames.RemoveAll(f => f.ID == id || f.ReportTime < DateTime.UtcNow.AddDays(-2));
                frames.Add(new FrameReportDataTrimmed
                {
                    ID = id, ReportTime = DateTime.UtcNow, DataTime = open, DataType = type, Pairs = pairs,
                });
            }
            return true;
        }

        static Summary Summary()
        {
            Configs();
            List<(Filter Filter, long Id)> now;
            lock (set) now = set.Where(x => x.Filter.DataType == DataType.now).ToList();
            return IBot.DTO.Summary.GenerateReport(now.Select(x => x.Filter).Distinct(), PriceTypes, Intervals,
                f => now.First(x => x.Filter == f).Id);
        }

        public static void Map(WebApplication app, Server s)
        {
            app.MapPost("/signal_configs/get_by_user_id", async c =>
            {
                await Server.Body<RequestData<long>>(c);
                await Server.Json(Configs()).ExecuteAsync(c);
            });
            app.MapGet("/reports/get_sum_product", () => Server.Json(new SumReportData { Summary = Summary() }));
            app.MapGet("/reports/get_frame_reports2", (HttpContext c) =>
            {
                var from = Content.Time(Server.Q(c, "fromTime")).ToUniversalTime();
                var user = Server.QLong(c, "userId");
                Configs();
                lock (frames)
                    return Server.Json(frames.Where(f => f.ReportTime >= from).OrderByDescending(f => f.ReportTime)
                        .Select(f => new FrameReportDataTrimmed
                        {
                            ID = f.ID, UserID = user, ReportTime = f.ReportTime, DataTime = f.DataTime, DataType = f.DataType, Pairs = f.Pairs,
                        }).ToArray());
            });
        }
    }
}
