/*
 * Keeps per-feed market records pulled over HTTP, tests registered filter expressions against
 * them, and tracks how often each filter held during each monitored interval's current and
 * previous session. Start restores saved session states from the cache provider, creates one
 * record map per DataType, queues a _Synchronize job for each type, and then launches the event
 * pump and the monitoring loop. Each sync replaces records, re-tests filters through
 * _UpdateFilters and queues events. _UpdateMonitoringStates samples the now feed on a fixed step,
 * builds per-session history, updates filter points and saves the states through _Store. Workers
 * only queue events, and _InvokeEvents raises them later. Set, Unset and the Match methods keep
 * filters keyed by expression string and type, with two tag indexes kept in step.
 */
using TELTATIX;
using telrizo;
using telrizo.DTO;
using telrizo.Utilities;
using IBot.Data;
using Shark;
using Shark.Runtime;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace IBot
{
    /// <summary>
    /// Every member is static and shared by all callers. Most maps are guarded by locking the map
    /// itself, and each filter's results are guarded by locking its TestResults map or the
    /// per-market entry.
    /// </summary>
    public static class Operator
    {
        // properties
        public static TimeSpan PullInterval { get; set; } = new TimeSpan(0, 0, 10);
        /// <summary>
        /// Base address of the market feed; each pull reads {address}{type}.txt, then .json.
        /// </summary>
        public static string MarketFeedAddress { get; set; } = "http://data.market-feed.example/";
        /// <summary>
        /// Intervals sampled by the monitoring loop and used as the keys of each filter's points.
        /// With the empty default, _UpdateMonitoringStates returns at once and a new filter result
        /// gets an empty points map. The loop reads the array afresh on each pass, so a replacement
        /// takes effect on the next pass.
        /// </summary>
        public static Monitorable[] MonitoringIntervals { get; set; } = new Monitorable[]
        {
        };
        /// <summary>
        /// Set once by Start under the _UpdateOp lock, so a second call returns without starting
        /// another set of workers.
        /// </summary>
        public static bool Started { get; private set; } = false;
        /// <summary>
        /// Receives the serialized monitoring states. It stays null until Start assigns it, and
        /// _Store and _Restore rely on it being set, so they only work after Start.
        /// </summary>
        public static ICacheProvider CacheProvider { get; private set; } = null;

        /// <summary>
        /// Sampling step in seconds for each monitored interval. It is added with AddSeconds to
        /// schedule the next sample, and it divides elapsed session time into point totals. For M5,
        /// a session 275 s old gives ceiling(275 / 10) = 28 points. An interval missing from this
        /// table throws KeyNotFoundException wherever it is looked up.
        /// </summary>
        private static Dictionary<Monitorable, int> _StateUpdateIntervals = new Dictionary<Monitorable, int>()
        {
            { Monitorable.M5, 10 },
            { Monitorable.M10, 20 },
            { Monitorable.M15, 30 },
            { Monitorable.M30, 60 },
            { Monitorable.H1, 120 },
            { Monitorable.H3, 360 },
            { Monitorable.H6, 720 },
            { Monitorable.H12, 1440 },
            { Monitorable.D1, 2880 },
            { Monitorable.D3, 8640 },
            { Monitorable.W1, 20160 },
            { Monitorable.W2, 40320 },
            { Monitorable.MN1, 86400 },
        };
        /// <summary>
        /// Next due sample time per monitored interval. It is filled lazily by the monitoring loop
        /// and read in that loop's finally block to size the sleep. It is only used inside
        /// _UpdateMonitoringStates.
        /// </summary>
        private static Dictionary<Monitorable, DateTime> _NextStateUpdate = new Dictionary<Monitorable, DateTime>();
        /// <summary>
        /// Scheduler for the per-feed _Synchronize jobs. Start also locks this instance for its
        /// started check.
        /// </summary>
        private static Shark.Runtime.Operator _UpdateOp = new Shark.Runtime.Operator()
        {
            MaxNumberOfThreads = 20,
        };
        /// <summary>
        /// Latest record per market for each feed type. The outer map is locked for lookups, and
        /// each inner map is locked on its own for reads and writes. Start creates an inner map
        /// before its type's first sync, because _Synchronize indexes it directly.
        /// </summary>
        private static Dictionary<DataType, Dictionary<Market, TELTATIX.Data>> _Data = new Dictionary<DataType, Dictionary<Market, TELTATIX.Data>>();
        /// <summary>
        /// Session state per market and monitored interval. The key with IsFinalized false holds
        /// the session in progress, and the key with IsFinalized true holds the one before it,
        /// replaced at each session change.
        /// </summary>
        private static Dictionary<MarketStateKey, MarketStateValue> _States = new Dictionary<MarketStateKey, MarketStateValue>();
        /// <summary>
        /// Registered filters keyed by the parsed expression's string, a caret and the DataType
        /// name. The same expression on the same type therefore maps to one shared Filter.
        /// </summary>
        private static Dictionary<string, Filter> _Filters = new Dictionary<string, Filter>();
        /// <summary>
        /// Maps each tag to the ids of the filters carrying it. Set and Unset keep it in step with
        /// _F2TLU, and a tag leaves once no id remains under it.
        /// </summary>
        private static Dictionary<object, HashSet<string>> _T2FLU = new Dictionary<object, HashSet<string>>();
        /// <summary>
        /// Maps each filter id to its tags. Once a filter's last tag is removed, Unset drops the id
        /// here and removes the filter from _Filters.
        /// </summary>
        private static Dictionary<string, HashSet<object>> _F2TLU = new Dictionary<string, HashSet<object>>();
        /// <summary>
        /// Cache of _TryExtract results by name. Each entry is a two-item array of period and
        /// count, or null for a name that did not parse, so each name reaches the regex only once.
        /// </summary>
        private static Dictionary<string, object[]> _ExtractedInfos = new Dictionary<string, object[]>();
        /// <summary>
        /// Events queued by worker threads and raised later by _InvokeEvents, so handlers never run
        /// inside the locks that producers hold.
        /// </summary>
        private static ConcurrentQueue<EventArgs> _Events = new ConcurrentQueue<EventArgs>();

        // events
        public static event Action<MarketUpdatedEventArgs> MarketUpdated;
        /// <summary>
        /// Raised for a filter and market when its satisfaction flips or its points were first
        /// computed. The monitoring loop also raises it for each pair with a nonzero point count.
        /// </summary>
        public static event Action<FilterStateChangedEventArgs> FilterStateChanged;
        /// <summary>
        /// Raised when a pull of a feed other than now finds every market reporting within the
        /// current session. It carries that session's start.
        /// </summary>
        public static event Action<DataUpdatedEventArgs> DataUpdated;

        // events invoker
        private static void _InvokeEvents(object state)
        {
            // Drains the queue until it is empty and then returns. Events are raised in queue
            // order on the calling thread.
            while (true)
            {
                EventArgs e;

                if (!_Events.TryDequeue(out e))
                {
                    break;
                }

                // A handler that throws is ignored, so the rest of the queue is still dispatched.
                try
                {
                    // Dispatch goes by runtime type, and each of the three checks is made
                    // independently.
                    if (e is MarketUpdatedEventArgs)
                    {
                        MarketUpdated?.Invoke(e as MarketUpdatedEventArgs);
                    }

                    if (e is FilterStateChangedEventArgs)
                    {
                        FilterStateChanged?.Invoke(e as FilterStateChangedEventArgs);
                    }

                    if (e is DataUpdatedEventArgs)
                    {
                        DataUpdated?.Invoke(e as DataUpdatedEventArgs);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        // update rova data
        private static void _Synchronize(object state)
        {
            // Computed before the pull, so the next run comes PullInterval after this one started,
            // however long the pull takes. A finished session later replaces it with the session
            // close time.
            DateTime next = DateTime.UtcNow.Add(PullInterval);

            // The finally block requeues this method with the same DataType state, so the feed
            // keeps polling even when an exception escapes this run.
            try
            {
                DataType type = (DataType)state;
                Dictionary<Market, TELTATIX.Data> current = _Data[type];
                bool success = Http.Get(MarketFeedAddress + type + ".txt", out string response);
                // The .json address is tried only when the .txt request fails, because of the
                // short-circuit on !success. The value of success then picks the parser below.
                bool successJson = !success && Http.Get(MarketFeedAddress + type + ".json", out response);

                Dictionary<Market, TELTATIX.Data> pulled;

                // If both requests fail or the body is empty, no markets are pulled. Nothing is
                // overwritten, but markets already held still re-test time filters and raise
                // MarketUpdated below.
                if (!success && !successJson || string.IsNullOrEmpty(response))
                {
                    pulled = new Dictionary<Market, TELTATIX.Data>();
                }
                else
                {
                    pulled = success ? TELTATIX.Data.ParseTxt(response, i => (Market)i) : TELTATIX.Data.ParseJson(response, i => (Market)i);
                }

                HashSet<Market> updated = new HashSet<Market>();

                // The result is ignored. For the now feed, whose name holds no period and count,
                // this yields (M, 0), and sessionStart is whatever Candle.GetOpenTime returns for
                // that pair.
                _TryExtract(type.ToString(), out Period period, out int interval);

                DateTime sessionStart = Candle.GetOpenTime(DateTime.UtcNow, period, interval);
                // The "now" feed never finishes a session, nor does a feed that gave no markets. For
                // the other feeds, the session counts as finished only if every market's report
                // time is at or after the current session start.
                bool isNowFinished = type != DataType.now && pulled.Count > 0;

                foreach (KeyValuePair<Market, TELTATIX.Data> kvp in pulled)
                {
                    bool isDataUpdated = false;

                    lock (current)
                    {
                        // A market counts as updated when it is new or its DataTime is later than
                        // the held one. A record with an equal or older DataTime, or a null one on
                        // either side, still replaces the held record below but is not counted.
                        isDataUpdated = !current.ContainsKey(kvp.Key) || current[kvp.Key].DataTime < kvp.Value.DataTime;
                    }

                    // A null ReportTime compares as false here, which keeps the session
                    // unfinished.
                    isNowFinished &= kvp.Value.ReportTime >= sessionStart;

                    lock (current)
                    {
                        current[kvp.Key] = kvp.Value;
                    }

                    if (isDataUpdated)
                    {
                        updated.Add(kvp.Key);
                    }
                }

                Filter[] allFilters;

                lock (_Filters)
                {
                    allFilters = _Filters.Values.ToArray();
                }

                // Only filters registered for this feed's DataType take part. The snapshot taken
                // under the lock lets testing run without holding _Filters.
                allFilters = allFilters.Where(i => i.DataType == type).ToArray();
                // Which filters count as time filters is decided by Expression.Contains with the
                // word time.
                Filter[] timeFilters = allFilters.Where(i => i.Expression.Contains("time")).ToArray();

                Market[] allKeys;

                lock (current)
                {
                    allKeys = current.Keys.ToArray();
                }

                // Updated markets get every filter for this feed tested against the fresh record.
                // Other markets re-test only the time filters. Every market raises MarketUpdated.
                foreach (Market market in allKeys)
                {
                    // updated holds only keys taken from pulled, so pulled[market] always finds
                    // the record just stored.
                    if (updated.Contains(market))
                    {
                        if (allFilters.Length > 0)
                        {
                            _UpdateFilters(type, market, pulled[market], allFilters);
                        }

                        _Events.Enqueue(new MarketUpdatedEventArgs(type, market, pulled[market]));
                    }
                    else
                    {
                        // A market not refreshed by this pull is tested against its held record,
                        // which Get reads under the inner map's lock.
                        TELTATIX.Data data = Get(type, market);

                        if (timeFilters.Length > 0)
                        {
                            _UpdateFilters(type, market, data, timeFilters);
                        }

                        _Events.Enqueue(new MarketUpdatedEventArgs(type, market, data));
                    }
                }

                // When the session is finished, the next pull waits for the close time from
                // Candle.GetCloseTime instead of PullInterval. DataUpdated reports the session
                // start.
                if (isNowFinished)
                {
                    next = Candle.GetCloseTime(sessionStart, period, interval);
                    _Events.Enqueue(new DataUpdatedEventArgs(type, sessionStart));
                }
            }
            finally
            {
                // Requeued with next as its time. The state object is passed on unchanged, so each
                // DataType keeps its own chain of runs.
                _UpdateOp.Queue(new Task(_Synchronize), state, next);
            }
        }

        // update monitoring states
        private static void _UpdateMonitoringStates(object state)
        {
            // The finally block sleeps until the earliest due sample even after the early return.
            // _Store runs only after a full pass.
            try
            {
                // Read once into a local, so a concurrent replacement of MonitoringIntervals does
                // not change this pass.
                Monitorable[] intervals = MonitoringIntervals;

                if (intervals == null || intervals.Length == 0)
                {
                    return;
                }

                Filter[] allFilters;

                lock (_Filters)
                {
                    // Only filters on the now feed earn points here. Filters on other feeds get
                    // points only from _GetPoint, when they are first tested.
                    allFilters = _Filters.Values.ToArray().Where(i => i.DataType == DataType.now).ToArray();
                }

                HashSet<MarketFilter> satisfieds = new HashSet<MarketFilter>();
                // States are sampled from one snapshot of the now feed, so every interval in this
                // pass sees the same records.
                Dictionary<Market, TELTATIX.Data> dictData = _Data[DataType.now];
                KeyValuePair<Market, TELTATIX.Data>[] kvps;

                lock (dictData)
                {
                    kvps = dictData.ToArray();
                }

                foreach (Monitorable mi in intervals)
                {
                    // An interval whose name does not parse is skipped and never gets a schedule.
                    if (!_TryExtract(mi.ToString(), out Period period, out int interval))
                    {
                        continue;
                    }

                    // On the first sighting of an interval, the time since session open is rounded
                    // down to a whole step and the next step is taken, moving to the next
                    // session's open if that step leaves the session. For M5 with a 10 s step, at
                    // 12:03:47 with an open of 12:00:00, 227 s becomes 220 s. Then 12:03:40 plus
                    // 10 s gives 12:03:50, still inside the session, so 12:03:50 is the due time.
                    if (!_NextStateUpdate.ContainsKey(mi))
                    {
                        DateTime now = DateTime.UtcNow;
                        DateTime openUtc = Candle.GetOpenTime(now, period, interval);
                        double secs = (now - openUtc).TotalSeconds;

                        _NextStateUpdate[mi] = openUtc.AddSeconds(secs - (secs % _StateUpdateIntervals[mi]));

                        DateTime tmpDt1 = _NextStateUpdate[mi].AddSeconds(_StateUpdateIntervals[mi]);
                        DateTime tmpDt2 = Candle.GetOpenTime(tmpDt1, period, interval);
                        _NextStateUpdate[mi] = openUtc != tmpDt2 ? tmpDt2 : tmpDt1;
                    }

                    // An interval that is not yet due is skipped. An interval far behind moves
                    // forward one step per pass, so it is due again on the next pass.
                    if (!(_NextStateUpdate[mi] <= DateTime.UtcNow))
                    {
                        continue;
                    }

                    DateTime prevDataSessionStart = Candle.GetOpenTime(_NextStateUpdate[mi], period, interval);
                    DateTime nextUpdate = _NextStateUpdate[mi].AddSeconds(_StateUpdateIntervals[mi]);
                    DateTime nextDataSessionStart = Candle.GetOpenTime(nextUpdate, period, interval);

                    // Advances by one step, or jumps to the next session's open when the step
                    // crosses a session boundary, so samples restart aligned to each new session.
                    _NextStateUpdate[mi] = (prevDataSessionStart != nextDataSessionStart) ? nextDataSessionStart : nextUpdate;

                    DateTime curDataSessionStart = Candle.GetOpenTime(DateTime.UtcNow, period, interval);
                    // Counts the steps elapsed in the current session, rounded up. For example, 95
                    // s into a session with a 20 s step gives ceiling(4.75) = 5.
                    int curPointTotal = (int)Math.Ceiling((DateTime.UtcNow - curDataSessionStart).TotalSeconds / _StateUpdateIntervals[mi]);

                    foreach (KeyValuePair<Market, TELTATIX.Data> kvp in kvps)
                    {
                        Market market = kvp.Key;
                        TELTATIX.Data data = kvp.Value;
                        bool sessionChanged = false;
                        DateTime recDataSessionStart;

                        lock (_States)
                        {
                            // This is the record's own session. It is compared below with the
                            // state's session to decide whether the record belongs to it.
                            recDataSessionStart = Candle.GetOpenTime(data.DataTime.Value, period, interval);
                            // The session has changed when no state is in progress yet, or when
                            // the state held started in a different session than the current one.
                            sessionChanged = !_States.ContainsKey(new MarketStateKey() { Market = market, Interval = mi, IsFinalized = false }) || _States[new MarketStateKey() { Market = market, Interval = mi, IsFinalized = false }].DataSessionStart != curDataSessionStart;
                        }

                        MarketStateValue sv;

                        if (sessionChanged)
                        {
                            lock (_States)
                            {
                                // The ending session's state moves to the finalized key, replacing
                                // any older finalized one, and a fresh state opens for the current
                                // session. With no previous state, nothing is finalized.
                                if (_States.ContainsKey(new MarketStateKey() { Market = market, Interval = mi, IsFinalized = false }))
                                {
                                    _States[new MarketStateKey() { Market = market, Interval = mi, IsFinalized = true }] = _States[new MarketStateKey() { Market = market, Interval = mi, IsFinalized = false }];
                                }

                                sv = _States[new MarketStateKey() { Market = market, Interval = mi, IsFinalized = false }] = new MarketStateValue() { DataSessionStart = curDataSessionStart };
                            }
                        }
                        else
                        {
                            lock (_States)
                            {
                                sv = _States[new MarketStateKey() { Market = market, Interval = mi, IsFinalized = false }];
                            }
                        }

                        // Only a record whose DataTime falls in the state's session is added to
                        // history, so a stale record from an earlier session adds nothing.
                        if (sv.DataSessionStart == recDataSessionStart)
                        {
                            // The identifier joins the report time ticks (0 when missing), both
                            // currencies and the exchange with hyphens. _Store saves only this
                            // identifier, and _Restore rebuilds entries from it.
                            HistoricalData history = new HistoricalData((data.ReportTime?.Ticks ?? 0) + "-" + data.MarketCurrency + "-" + data.BaseCurrency + "-" + data.Exchange);

                            // The record and the UTC sample time are set and stored inside the
                            // KeepAlive callback. _GetPoint later tests the expression against
                            // this pair.
                            history.KeepAlive(() =>
                            {
                                history.RecordData = data;
                                history.RecordTimeUtc = DateTime.UtcNow;
                                history.Store();
                            });

                            lock (sv)
                            {
                                sv.History.Add(history);
                            }
                        }

                        // Two kinds of filter are skipped: those with no result for this market,
                        // and those whose points lack this interval. The second includes the empty
                        // map that _UpdateFilters sets while it computes points in the background.
                        foreach (Filter filter in allFilters)
                        {
                            lock (filter.TestResults)
                            {
                                if (!filter.TestResults.ContainsKey(market))
                                {
                                    continue;
                                }
                            }

                            lock (filter.TestResults[market])
                            {
                                if (filter.TestResults[market].Points == null || !filter.TestResults[market].Points.ContainsKey(mi))
                                {
                                    continue;
                                }

                                // At a session change, the old count is reported once if it is
                                // nonzero, and then the point resets to 0 of 0 for the new
                                // session.
                                if (sessionChanged)
                                {
                                    if (filter.TestResults[market].Points[mi].Current > 0)
                                    {
                                        satisfieds.Add(new MarketFilter() { Market = market, Filter = filter });
                                    }

                                    filter.TestResults[market].Points[mi] = new Point() { Current = 0, Total = 0 };
                                }
                                else
                                {
                                    // A point is earned only when the filter's latest test was
                                    // true and the record belongs to the state's session. Total
                                    // follows the elapsed steps, so Current counts satisfied
                                    // samples out of Total.
                                    filter.TestResults[market].Points[mi].Current += filter.TestResults[market].Satisfied == true && sv.DataSessionStart == recDataSessionStart ? 1 : 0;
                                    filter.TestResults[market].Points[mi].Total = curPointTotal;

                                    if (filter.TestResults[market].Points[mi].Current > 0)
                                    {
                                        satisfieds.Add(new MarketFilter() { Market = market, Filter = filter });
                                    }
                                }
                            }
                        }
                    }
                }

                // After all intervals are processed, one FilterStateChanged with points marked as
                // changed is queued for each collected market and filter pair.
                foreach (MarketFilter ms in satisfieds)
                {
                    _Events.Enqueue(new FilterStateChangedEventArgs(ms.Filter, ms.Market, true, false));
                }

                // States are saved after every pass that went through all intervals, even when
                // none was due.
                _Store();
            }
            finally
            {
                // Sleeps until the earliest due sample, minus Shark.Workers.TaskSleepInterval.
                // With no schedule, or a sample already due, the value is not positive and no wait
                // happens. For example, an earliest sample 4,000 ms away with TaskSleepInterval at
                // 1,000 gives a 3,000 ms wait.
                int sleep = (int)((_NextStateUpdate.Count == 0 ? DateTime.UtcNow : _NextStateUpdate.Min(i => i.Value)) - DateTime.UtcNow).TotalMilliseconds - Shark.Workers.TaskSleepInterval;

                if (sleep > 0)
                {
                    // A thread joining itself cannot finish, so this blocks for exactly the
                    // timeout.
                    Thread.CurrentThread.Join(sleep);
                }
            }
        }

        /// <summary>
        /// Tests each filter against one market's record and keeps its result entry. The satisfied
        /// flag is replaced on every call, while points are computed only once, in the background,
        /// on the first test for that market.
        /// </summary>
        private static void _UpdateFilters(DataType type, Market market, TELTATIX.Data data, params Filter[] filters)
        {
            foreach (Filter filter in filters)
            {
                lock (filter.TestResults)
                {
                    // On the first test for this market, Satisfied starts as null, so the coming
                    // comparison counts as a change. Points being null marks that points are still
                    // to be computed.
                    if (!filter.TestResults.ContainsKey(market))
                    {
                        filter.TestResults[market] = new FilterTestResult()
                        {
                            Points = null,
                            Satisfied = null,
                        };
                    }
                }

                // Evaluated outside any lock, so a slow expression does not hold up others reading
                // this filter's results.
                bool isSatisfactory = filter.Expression.Test(data);
                bool isPointChanged;
                bool isSatisfactoryChanged;

                lock (filter.TestResults[market])
                {
                    isSatisfactoryChanged = filter.TestResults[market].Satisfied != isSatisfactory;
                    filter.TestResults[market].Satisfied = isSatisfactory;
                    isPointChanged = filter.TestResults[market].Points == null;

                    // The empty map is set before the job is queued, so later tests see Points as
                    // non-null and queue no second computation. The monitoring loop skips this
                    // entry until the real map arrives.
                    if (isPointChanged)
                    {
                        filter.TestResults[market].Points = new Dictionary<Monitorable, Point>();

                        Shark.Runtime.Parallel.Queue(() =>
                        {
                            lock (filter.TestResults[market])
                            {
                                // Points cover the intervals configured when the job runs, each
                                // rebuilt by _GetPoint from history. The event carries
                                // isPointChanged as true, plus the satisfaction change from the
                                // test that started the job.
                                filter.TestResults[market].Points = MonitoringIntervals.ToDictionary(i => i, i => _GetPoint(market, type, i, filter.Expression));
                                _Events.Enqueue(new FilterStateChangedEventArgs(filter, market, isPointChanged, isSatisfactoryChanged));
                            }
                        });
                    }
                }

                // Without a first-time computation, an event is queued only when the satisfied
                // flag flipped. With one, the background job raises the single event instead.
                if (!isPointChanged && isSatisfactoryChanged)
                {
                    _Events.Enqueue(new FilterStateChangedEventArgs(filter, market, isPointChanged, isSatisfactoryChanged));
                }
            }
        }

        /// <summary>
        /// Splits a name such as "M5" or "H12" into a period and a count. It returns false with
        /// (M, 0) when the name has no such part.
        /// </summary>
        private static bool _TryExtract(string info, out Period period, out int interval)
        {
            // The check and the fill happen under one lock, so concurrent callers parse a given
            // name only once.
            lock (_ExtractedInfos)
            {
                if (!_ExtractedInfos.ContainsKey(info))
                {
                    // The null placeholder stays when the name does not match, which caches the
                    // failure.
                    _ExtractedInfos[info] = null;

                    // The match may start anywhere in the name: H12 gives (H, 12) and MN1 gives
                    // (MN, 1). A count too large for int fails TryParse and leaves the null
                    // placeholder.
                    Match match = Regex.Match(info, "(MN|M|H|D|W|Y)([0-9]+)");

                    if (match.Success && int.TryParse(match.Groups[2].Value, out int total))
                    {
                        switch (match.Groups[1].Value)
                        {
                            case "M": _ExtractedInfos[info] = new object[] { Period.M, total }; break;
                            case "H": _ExtractedInfos[info] = new object[] { Period.H, total }; break;
                            case "D": _ExtractedInfos[info] = new object[] { Period.D, total }; break;
                            case "W": _ExtractedInfos[info] = new object[] { Period.W, total }; break;
                            case "MN": _ExtractedInfos[info] = new object[] { Period.MN, total }; break;
                            case "Y": _ExtractedInfos[info] = new object[] { Period.Y, total }; break;
                            default: break;
                        }
                    }
                }
            }

            object[] extracted;
            lock (_ExtractedInfos)
                extracted = _ExtractedInfos[info];

            if (extracted == null)
            {
                period = Period.M;
                interval = 0;
                return false;
            }
            else
            {
                period = (Period)extracted[0];
                interval = (int)extracted[1];
                return true;
            }
        }

        /// <summary>
        /// Rebuilds a point for one market and interval by replaying a state's history through an
        /// expression. It is used when a filter's results for a market are first created.
        /// </summary>
        private static Point _GetPoint(Market market, DataType type, Monitorable interval, Expression expression)
        {
            MarketStateValue sv;
            MarketStateKey key1 = new MarketStateKey() { Market = market, Interval = interval, IsFinalized = false };

            lock (_States)
            {
                sv = _States.ContainsKey(key1) ? _States[key1] : null;
            }

            // With no session state yet for this market and interval, the point is empty.
            if (sv == null)
            {
                return new Point() { Current = 0, Total = 0 };
            }

            DateTime utcNow = DateTime.UtcNow;

            // For a feed other than now, if the in-progress state's session equals the feed's
            // current session, the finalized previous state is scored instead. Its total then runs
            // up to the in-progress session start.
            if (type != DataType.now)
            {
                if (!_TryExtract(type.ToString(), out Period period, out int interval1))
                {
                    return new Point() { Current = 0, Total = 0 };
                }

                if (sv.DataSessionStart == Candle.GetOpenTime(DateTime.UtcNow, period, interval1))
                {
                    // Take an M5 interval with a 10 s step and an M5 feed at 12:07. The state
                    // opened at 12:05 matches, so the finalized 12:00 state is used with utcNow
                    // set to 12:05, giving a total of ceiling(300 / 10) = 30.
                    utcNow = sv.DataSessionStart;

                    MarketStateKey key2 = new MarketStateKey() { Market = market, Interval = interval, IsFinalized = true };

                    lock (_States)
                    {
                        sv = _States.ContainsKey(key2) ? _States[key2] : null;
                    }

                    if (sv == null)
                    {
                        return new Point() { Current = 0, Total = 0 };
                    }
                }
            }

            HistoricalData[] history;

            lock (sv)
            {
                history = sv.History.ToArray();
            }

            int current = 0;
            // Total is the number of steps from the chosen session start to utcNow, rounded up.
            int total = (int)Math.Ceiling((utcNow - sv.DataSessionStart).TotalSeconds / _StateUpdateIntervals[interval]);

            foreach (HistoricalData data in history)
            {
                // An entry counts only if its record is present and the expression holds for it at
                // its sample time. An entry whose RecordData is null adds nothing.
                if (data.KeepAlive(() => data.RecordData != null && expression.Test(data.RecordData, data.RecordTimeUtc)))
                {
                    current++;
                }
            }

            return new Point()
            {
                Current = current,
                Total = total,
            };
        }

        // state methods
        private static void _Store()
        {
            // Serializes _States as gzip-compressed binary: the entry count, then for each entry
            // the coin, base, exchange, interval as int, finalized flag, session start ticks,
            // history count and each history identifier. _Restore reads the fields in this exact
            // order, so both methods must change together.
            byte[] output;

            using (MemoryStream ms = new MemoryStream())
            {
                // The writer and the gzip stream are disposed before ToArray, so the final
                // compressed block is written. MemoryStream.ToArray still works after the stream
                // is closed.
                using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
                using (BinaryWriter bw = new BinaryWriter(gz))
                {
                    bw.Write(_States.Count);

                    foreach (KeyValuePair<MarketStateKey, MarketStateValue> kvp in _States)
                    {
                        bw.Write(kvp.Key.Market.Coin);
                        bw.Write(kvp.Key.Market.Base);
                        bw.Write(kvp.Key.Market.Exchange);
                        bw.Write((int)kvp.Key.Interval);
                        bw.Write(kvp.Key.IsFinalized);
                        bw.Write(kvp.Value.DataSessionStart.Ticks);
                        bw.Write(kvp.Value.History.Count);

                        foreach (HistoricalData hisData in kvp.Value.History)
                        {
                            bw.Write(hisData.Identifier);
                        }
                    }
                }

                output = ms.ToArray();
            }

            CacheProvider.TryStore("monitoring-states", output);
        }

        private static bool _Restore()
        {
            // When nothing is stored, _States is left as it is and the method returns false.
            if (CacheProvider.TryRetrieve("monitoring-states", out byte[] output))
            {
                try
                {
                    using (MemoryStream ms = new MemoryStream(output))
                    using (GZipStream gz = new GZipStream(ms, CompressionMode.Decompress))
                    using (BinaryReader br = new BinaryReader(gz))
                    {
                        int total = br.ReadInt32();

                        // Each entry is read and inserted under the _States lock, replacing any
                        // state with the same key.
                        while (total-- > 0)
                        {
                            lock (_States)
                            {
                                MarketStateKey key = new MarketStateKey()
                                {
                                    Market = new Market()
                                    {
                                        Coin = br.ReadString(),
                                        Base = br.ReadString(),
                                        Exchange = br.ReadString(),
                                    },
                                    Interval = (Monitorable)br.ReadInt32(),
                                    IsFinalized = br.ReadBoolean(),
                                };

                                // The session start is rebuilt from raw ticks. History entries are
                                // rebuilt from their identifiers alone through the HistoricalData
                                // constructor.
                                _States[key] = new MarketStateValue()
                                {
                                    DataSessionStart = new DateTime(br.ReadInt64()),
                                };

                                int total2 = br.ReadInt32();

                                while (total2-- > 0)
                                {
                                    _States[key].History.Add(new HistoricalData(br.ReadString()));
                                }
                            }
                        }
                    }

                    return true;
                }
                catch (Exception)
                {
                    // Any read error, such as truncated or corrupt data, clears every state,
                    // including entries read before the failure, and the method then returns
                    // false.
                    lock (_States)
                    {
                        _States.Clear();
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Maps a time to the session start for a feed type. A type name without a period and
        /// count, such as now, returns false along with the input time.
        /// </summary>
        public static bool TryGetSessionStart(DateTime timeUtc, DataType type, out DateTime sessionStart)
        {
            if (_TryExtract(type.ToString(), out Period period, out int interval))
            {
                sessionStart = Candle.GetOpenTime(timeUtc, period, interval);
                return true;
            }

            sessionStart = timeUtc;
            return false;
        }

        /// <summary>
        /// Same as the DataType overload, applied to a monitored interval's name.
        /// </summary>
        public static bool TryGetSessionStart(DateTime timeUtc, Monitorable type, out DateTime sessionStart)
        {
            if (_TryExtract(type.ToString(), out Period period, out int interval))
            {
                sessionStart = Candle.GetOpenTime(timeUtc, period, interval);
                return true;
            }

            sessionStart = timeUtc;
            return false;
        }

        // public static methods --------------------------------------------
        public static void Start(ICacheProvider cacheProvider)
        {
            // The check and the set share one lock, so only the first caller proceeds. Later calls
            // return at once, even before the first one has finished starting.
            lock (_UpdateOp)
            {
                if (Started)
                {
                    return;
                }

                Started = true;
            }

            CacheProvider = cacheProvider ?? throw new ArgumentNullException(nameof(cacheProvider));

            // States are restored before any worker starts, so the monitoring loop and _GetPoint
            // see the saved sessions. The restore result is not checked.
            _Restore();

            foreach (DataType et in Enum.GetValues(typeof(DataType)))
            {
                lock (_Data)
                {
                    // Each type's map is created before its first sync is queued, because
                    // _Synchronize reads _Data[type] without a check.
                    _Data[et] = new Dictionary<Market, TELTATIX.Data>();
                }

                // Queued as due now, so every feed pulls at once on start.
                _UpdateOp.Queue(new Task(_Synchronize), et, DateTime.UtcNow);
            }

            // The event pump and the monitoring loop start only after all the feed jobs are
            // queued.
            Shark.Runtime.Parallel.Start(new Task(_InvokeEvents), null, true);
            Shark.Runtime.Parallel.Start(new Task(_UpdateMonitoringStates), null, true);
        }

        // map methods
        public static TELTATIX.Data Get(DataType type, Market market)
        {
            // Returns null when the type has no map or the market has no record.
            Dictionary<Market, TELTATIX.Data> dict;

            lock (_Data)
            {
                dict = _Data.ContainsKey(type) ? _Data[type] : null;
            }

            if (dict == null)
            {
                return null;
            }

            lock (dict)
            {
                return dict.ContainsKey(market) ? dict[market] : null;
            }
        }

        /// <summary>
        /// Returns a new set of the markets held for a feed type. It is empty when the type is
        /// unknown, and callers may change it freely.
        /// </summary>
        public static HashSet<Market> Map(DataType type)
        {
            HashSet<Market> result = new HashSet<Market>();
            Dictionary<Market, TELTATIX.Data> temp;

            lock (_Data)
            {
                temp = _Data.ContainsKey(type) ? _Data[type] : null;
            }

            if (temp == null)
            {
                return result;
            }

            lock (temp)
            {
                foreach (KeyValuePair<Market, TELTATIX.Data> kvp in temp)
                {
                    result.Add(kvp.Key);
                }
            }

            return result;
        }

        /// <summary>
        /// Groups filters by market. A filter is listed under a market only where it has at least
        /// one interval with Current above zero and the market still has a record in the filter's
        /// feed. A null sequence throws.
        /// </summary>
        public static Dictionary<Market, HashSet<Filter>> Map(IEnumerable<Filter> filters)
        {
            Dictionary<Market, HashSet<Filter>> result = new Dictionary<Market, HashSet<Filter>>();

            if (filters == null)
            {
                throw new ArgumentNullException(nameof(filters));
            }

            foreach (Filter filter in filters)
            {
                Dictionary<Market, TELTATIX.Data> dict;

                lock (_Data)
                {
                    dict = _Data.ContainsKey(filter.DataType) ? _Data[filter.DataType] : null;
                }

                if (dict != null)
                {
                    Market[] keys;

                    lock (filter.TestResults)
                    {
                        // FirstOrDefault yields a default pair with a null Value when no point is
                        // positive, so the null check means at least one interval scored.
                        keys = filter.TestResults.Where(i => i.Value.Points != null && i.Value.Points.FirstOrDefault(ii => ii.Value.Current > 0).Value != null).Select(i => i.Key).ToArray();
                    }

                    foreach (Market market in keys)
                    {
                        lock (dict)
                        {
                            if (!dict.ContainsKey(market))
                            {
                                continue;
                            }
                        }

                        if (!result.ContainsKey(market))
                        {
                            result[market] = new HashSet<Filter>();
                        }

                        result[market].Add(filter);
                    }
                }
            }

            return result;
        }

        public static Dictionary<Market, HashSet<Filter>> Map(params Filter[] filters)
        {
            return Map((IEnumerable<Filter>)filters);
        }

        /// <summary>
        /// Lists, for each market, which of the given feed types hold a record for it. Unknown
        /// types add nothing, and a null sequence throws.
        /// </summary>
        public static Dictionary<Market, HashSet<DataType>> Map(IEnumerable<DataType> types)
        {
            Dictionary<Market, HashSet<DataType>> result = new Dictionary<Market, HashSet<DataType>>();

            if (types == null)
            {
                throw new ArgumentNullException(nameof(types));
            }

            foreach (DataType et in types)
            {
                Dictionary<Market, TELTATIX.Data> dict;

                lock (_Data)
                {
                    dict = _Data.ContainsKey(et) ? _Data[et] : null;
                }

                if (dict != null)
                {
                    lock (dict)
                    {
                        foreach (KeyValuePair<Market, TELTATIX.Data> kvp in dict)
                        {
                            if (!result.ContainsKey(kvp.Key))
                            {
                                result[kvp.Key] = new HashSet<DataType>();
                            }

                            result[kvp.Key].Add(et);
                        }
                    }
                }
            }

            return result;
        }

        public static Dictionary<Market, HashSet<DataType>> Map(params DataType[] types)
        {
            return Map((IEnumerable<DataType>)types);
        }

        // filter methods
        public static Filter Set(string expression, DataType type, IEnumerable<object> tags)
        {
            // An empty expression throws ArgumentNullException, just as a null one does.
            if (string.IsNullOrEmpty(expression))
            {
                throw new ArgumentNullException(nameof(expression));
            }

            if (tags == null)
            {
                throw new ArgumentNullException(nameof(tags));
            }

            // A parse error returns null without touching any map.
            Expression parsed = Expression.Parse(expression);

            if (parsed == null || parsed.IsError)
            {
                return null;
            }

            // If the parsed expression prints as E and the type is now, the id is E^now. Has,
            // Unset and the tag helpers rebuild the id the same way.
            string id = parsed + "^" + type;
            Filter filter;

            lock (_Filters)
            {
                if (!_Filters.ContainsKey(id))
                {
                    // With no tags, no new filter is created and null is returned. An existing
                    // filter is returned with no tag changes.
                    if (tags.Count() == 0)
                    {
                        return null;
                    }

                    _Filters[id] = filter = new Filter(parsed, type);
                }
                else
                {
                    filter = _Filters[id];
                }

                // Both tag indexes are sets, so adding a tag that is already held changes nothing.
                lock (_F2TLU)
                {
                    if (!_F2TLU.ContainsKey(id))
                    {
                        _F2TLU[id] = new HashSet<object>();
                    }

                    foreach (object tag in tags)
                    {
                        _F2TLU[id].Add(tag);
                    }
                }

                lock (_T2FLU)
                {
                    foreach (object tag in tags)
                    {
                        if (!_T2FLU.ContainsKey(tag))
                        {
                            _T2FLU[tag] = new HashSet<string>();
                        }

                        _T2FLU[tag].Add(id);
                    }
                }
            }

            return filter;
        }

        public static Filter Set(string expression, DataType type, params object[] tags)
        {
            return Set(expression, type, (IEnumerable<object>)tags);
        }

        public static bool Unset(Filter filter, IEnumerable<object> tags)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter));
            }

            if (tags == null)
            {
                throw new ArgumentNullException(nameof(tags));
            }

            // A filter without an expression has no id, so the method returns false.
            if (filter.Expression == null)
            {
                return false;
            }

            string id = filter.Expression.ToString() + "^" + filter.DataType;

            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            lock (_Filters)
            {
                lock (_T2FLU)
                {
                    // Tags that are not held are ignored. A tag whose last filter is removed
                    // leaves the index.
                    foreach (object tag in tags)
                    {
                        if (_T2FLU.ContainsKey(tag))
                        {
                            _T2FLU[tag].Remove(id);

                            if (_T2FLU[tag].Count == 0)
                            {
                                _T2FLU.Remove(tag);
                            }
                        }
                    }
                }

                lock (_F2TLU)
                {
                    if (_F2TLU.ContainsKey(id))
                    {
                        foreach (object tag in tags)
                        {
                            _F2TLU[id].Remove(tag);
                        }

                        // Only when the filter has no tags left is it removed from _Filters, and
                        // only then does Unset return true. Removing some of a filter's tags
                        // returns false.
                        if (_F2TLU[id].Count == 0)
                        {
                            _F2TLU.Remove(id);
                            return _Filters.Remove(id);
                        }
                    }
                }

                return false;
            }
        }

        public static bool Unset(Filter filter, params object[] tags)
        {
            return Unset(filter, (IEnumerable<object>)tags);
        }

        public static bool Has(Filter filter)
        {
            if (filter.Expression == null || filter.Expression.IsError)
            {
                return false;
            }

            // Looks up by id, so a different Filter instance with the same expression string and
            // type also counts as registered.
            string id = filter.Expression.ToString() + "^" + filter.DataType;

            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            lock (_Filters)
            {
                return _Filters.ContainsKey(id);
            }
        }

        public static List<Filter> MatchAll(IEnumerable<object> tags)
        {
            if (tags == null)
            {
                throw new ArgumentNullException(nameof(tags));
            }

            // Starts with every filter id and drops those missing from each tag's set. An empty
            // tag list returns all filters, and any unknown tag returns an empty list.
            HashSet<string> intersect = new HashSet<string>();

            lock (_Filters)
            {
                foreach (string str in _Filters.Keys)
                {
                    intersect.Add(str);
                }
            }

            lock (_T2FLU)
            {
                foreach (object tag in tags)
                {
                    if (!_T2FLU.ContainsKey(tag))
                    {
                        return new List<Filter>();
                    }

                    List<string> remove = new List<string>();

                    foreach (string id in intersect)
                    {
                        if (!_T2FLU[tag].Contains(id))
                        {
                            remove.Add(id);
                        }
                    }

                    foreach (string id in remove)
                    {
                        intersect.Remove(id);
                    }
                }
            }

            List<Filter> result = new List<Filter>();

            // Ids removed by Unset between the two locks are skipped here.
            foreach (string id in intersect)
            {
                lock (_Filters)
                {
                    if (_Filters.ContainsKey(id))
                    {
                        result.Add(_Filters[id]);
                    }
                }
            }

            return result;
        }

        public static List<Filter> MatchAll(params object[] tags)
        {
            return MatchAll((IEnumerable<object>)tags);
        }

        public static List<Filter> MatchAny(IEnumerable<object> tags)
        {
            if (tags == null)
            {
                throw new ArgumentNullException(nameof(tags));
            }

            // Takes the union of the ids under each tag. Unknown tags add nothing, and an empty
            // tag list returns an empty list.
            HashSet<string> union = new HashSet<string>();

            lock (_T2FLU)
            {
                foreach (object tag in tags)
                {
                    if (_T2FLU.ContainsKey(tag))
                    {
                        foreach (string id in _T2FLU[tag])
                        {
                            union.Add(id);
                        }
                    }
                }
            }

            List<Filter> result = new List<Filter>();

            foreach (string id in union)
            {
                lock (_Filters)
                {
                    if (_Filters.ContainsKey(id))
                    {
                        result.Add(_Filters[id]);
                    }
                }
            }

            return result;
        }

        public static List<Filter> MatchAny(params object[] tags)
        {
            return MatchAny((IEnumerable<object>)tags);
        }

        public static object[] GetTags(this Filter filter)
        {
            if (filter.Expression == null || filter.Expression.IsError)
            {
                return new object[0];
            }

            // Returns a copy of the tags. It is empty when the filter has no valid expression or
            // is not registered.
            string id = filter.Expression.ToString() + "^" + filter.DataType;

            if (string.IsNullOrEmpty(id))
            {
                return new object[0];
            }

            lock (_F2TLU)
            {
                return _F2TLU.ContainsKey(id) ? _F2TLU[id].ToArray() : new object[0];
            }
        }

        public static T[] GetTags<T>(this Filter filter)
        {
            if (filter.Expression == null || filter.Expression.IsError)
            {
                return new T[0];
            }

            string id = filter.Expression.ToString() + "^" + filter.DataType;

            if (string.IsNullOrEmpty(id))
            {
                return new T[0];
            }

            lock (_F2TLU)
            {
                // Keeps only the tags whose runtime type is T or derives from it.
                return _F2TLU.ContainsKey(id) ? _F2TLU[id].Where(i => i is T).Select(i => (T)i).ToArray() : new T[0];
            }
        }

        public static bool HasAnyTags(this Filter filter, IEnumerable<object> tags)
        {
            if (filter.Expression == null || filter.Expression.IsError)
            {
                return false;
            }

            string id = filter.Expression.ToString() + "^" + filter.DataType;

            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            // Returns true at the first tag linked to this filter's id. An empty tag list gives
            // false.
            foreach (object tag in tags)
            {
                lock (_T2FLU)
                {
                    if (_T2FLU.ContainsKey(tag) && _T2FLU[tag].Contains(id))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static bool HasAnyTags(this Filter filter, params object[] tags)
        {
            return HasAnyTags(filter, (IEnumerable<object>)tags);
        }

        public static bool HasAllTags(this Filter filter, IEnumerable<object> tags)
        {
            if (filter.Expression == null || filter.Expression.IsError)
            {
                return false;
            }

            string id = filter.Expression.ToString() + "^" + filter.DataType;

            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            // Returns false at the first tag not linked to this id. An empty tag list gives true.
            foreach (object tag in tags)
            {
                lock (_T2FLU)
                {
                    if (!_T2FLU.ContainsKey(tag) || !_T2FLU[tag].Contains(id))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public static bool HasAllTags(this Filter filter, params object[] tags)
        {
            return HasAllTags(filter, (IEnumerable<object>)tags);
        }
    }
}
