/*
 * Integration tests for the IBot Operator, Filter and Summary types, run against a local HTTP
 * feed. The shared fixture Started opens an HttpListener on a free loopback port. The listener
 * serves a generated now.txt and answers 404 for any other path. Started then points Operator at
 * it, registers one tagged filter and starts the operator once per process. Every test that calls
 * Started shares that filter and the running pull loop. _Hits counts requests per path so tests
 * can observe retries, while the tag and protobuf tests do not call Started.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IBot;
using IBot.Data;
using IBot.DTO;
using Xunit;

namespace FOMO.Tests.Bot
{
    public class IBotTests
    {
        /// <summary>
        /// In-memory cache handed to Operator.Start; each name keeps the last byte array stored
        /// under it, and TryStore always reports success.
        /// </summary>
        class MemoryCache : ICacheProvider
        {
            readonly ConcurrentDictionary<string, byte[]> _Items = new ConcurrentDictionary<string, byte[]>();
            public bool TryStore(string name, byte[] data) { _Items[name] = data; return true; }
            public bool TryRetrieve(string name, out byte[] data) => _Items.TryGetValue(name, out data);
            public bool TryRemove(string name) => _Items.TryRemove(name, out _);
        }

        /// <summary>
        /// Both markets use the same COIN/BASE/EXCHANGE form as the feed lines. Eth's line reports
        /// SUD 2U and Ltc's reports 2D, and the tests expect only Eth to satisfy the shared filter.
        /// </summary>
        static readonly Market Eth = Market.Parse("ETH/BTC/BINANCE.COM"), Ltc = Market.Parse("LTC/BTC/BINANCE.COM");
        /// <summary>
        /// The lock keeps parallel tests from starting a second listener or operator, and a
        /// non-null _Filter marks the fixture as started.
        /// </summary>
        static readonly object _Lock = new object();
        static Filter _Filter;
        /// <summary>
        /// Request count per URL path, written by the server thread and read by the tests.
        /// </summary>
        static readonly ConcurrentDictionary<string, int> _Hits = new ConcurrentDictionary<string, int>();

        // Serves now.txt on loopback (data time = request time; the XRP line has no frames; other
        // feeds 404), starts Operator on it once per process and waits until the filter has points.
        static Filter Started()
        {
            lock (_Lock)
            {
                if (_Filter == null)
                {
                    // Binding to port 0 lets the OS choose a free port, which is read and released
                    // so HttpListener can take it.
                    var probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                    var listener = new HttpListener();
                    listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                    listener.Start();
                    new Thread(() =>
                    {
                        while (true)
                        {
                            var ctx = listener.GetContext();
                            // The hit is counted before the response is written, so a rising count
                            // means the request has already arrived.
                            _Hits.AddOrUpdate(ctx.Request.Url.AbsolutePath, 1, (k, v) => v + 1);
                            // The current Unix time is written as every line's data time, so pulls
                            // a second apart always see newer data.
                            long t = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                            ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath == "/now.txt" ? 200 : 404;
                            // Error responses get an empty body, and the XRP line ends right after
                            // its time, with no frames.
                            var body = Encoding.UTF8.GetBytes(ctx.Response.StatusCode != 200 ? "" :
                                $"ETH/BTC/BINANCE.COM/0/0/{t}/H1;SUD:2U;PRI:0.05 0.04 0.03\nLTC/BTC/BINANCE.COM/0/0/{t}/H1;SUD:2D;PRI:0.004 0.003 0.002\nXRP/BTC/BINANCE.COM/0/0/{t}");
                            ctx.Response.OutputStream.Write(body, 0, body.Length);
                            ctx.Response.Close();
                        }
                    }) { IsBackground = true }.Start();

                    Operator.MarketFeedAddress = $"http://127.0.0.1:{port}/";
                    Operator.PullInterval = TimeSpan.FromSeconds(1);
                    // M5 is the only monitored interval, so H1 points stay zero, as Summary and
                    // Points tests expect.
                    Operator.MonitoringIntervals = new[] { Monitorable.M5 };
                    // The "bot-test" tag is what Operator_maps_the_markets_a_filter_holds_for
                    // looks up with MatchAll.
                    _Filter = Operator.Set("SUD:U@H1", DataType.now, "bot-test");
                    Operator.Start(new MemoryCache());
                }
                // points count M5 samples (every 10 s) taken while the filter held
                for (int i = 0; i < 90 && Operator.Map(_Filter).Count == 0; i++)
                    Thread.Sleep(1000);
                // After 90 one-second waits, about 90 s, the filter is returned even without
                // points, and the callers' asserts then fail.
                return _Filter;
            }
        }

        [Fact]
        public void Operator_maps_the_markets_a_filter_holds_for()
        {
            var filter = Started();
            // Only Eth is mapped because Ltc's 2D fails the U condition.
            Assert.Equal(new[] { Eth }, Operator.Map(filter).Keys);
            Assert.Contains(filter, Operator.MatchAll("bot-test"));
            Assert.Equal("2U", Operator.Get(DataType.now, Eth)["H1"]["SUD"]);
            // a line with no frames neither stops the pull nor is dropped
            Assert.Equal(new[] { "ETH", "LTC", "XRP" }, Operator.Map(DataType.now).Select(m => m.Coin).OrderBy(c => c));
        }

        [Fact]
        public void Each_pull_raises_MarketUpdated_and_a_feed_that_fails_is_pulled_again()
        {
            Started();
            var seen = new ConcurrentDictionary<Market, TELTATIX.Data>();
            Action<MarketUpdatedEventArgs> onUpdated = e => seen[e.Market] = e.Data;
            Operator.MarketUpdated += onUpdated;
            // This is the baseline M5 hit count. The loop waits up to 50 × 100 ms = 5 s for an Eth
            // update and at least two further M5 requests.
            int m5 = _Hits.GetValueOrDefault("/M5.txt");
            // the now feed's data time moves every second, so each pull brings updated markets
            for (int i = 0; i < 50 && !(seen.ContainsKey(Eth) && _Hits.GetValueOrDefault("/M5.txt") > m5 + 1); i++)
                Thread.Sleep(100);
            // The handler is unsubscribed before asserting, so it does not outlive this test on
            // the shared static event.
            Operator.MarketUpdated -= onUpdated;
            Assert.Equal("2U", seen[Eth]["H1"]["SUD"]);
            // the M5 feed answers 404: it is no finished session, so it is asked again each PullInterval
            Assert.True(_Hits.GetValueOrDefault("/M5.txt") > m5 + 1);
        }

        [Fact]
        public void Summary_reports_price_and_points_of_the_held_markets()
        {
            var filter = Started();
            // The selector f => 7 gives every filter the id 7, which GetFilters, GetPoint and
            // GetHighestSatisfiedInterval then look up.
            var summary = Summary.GenerateReport(new[] { filter }, new[] { DataType.H1, DataType.now }, new[] { Monitorable.M5, Monitorable.H1 }, f => 7);
            Assert.Equal(new[] { "ETH" }, summary.Coins);
            var cs = summary.Data["ETH"];
            Assert.True(cs.HasExchange("BINANCE.COM") && cs.HasBase("BTC"));
            // 0.05 is the first PRI value in Eth's feed line.
            Assert.Equal(0.05f, cs.GetPrice("BINANCE.COM", "BTC", DataType.H1));
            Assert.Equal(0f, cs.GetPrice("BINANCE.COM", "BTC", DataType.now)); // no session for "now"
            Assert.Equal(new long[] { 7 }, cs.GetFilters("BINANCE.COM", "BTC"));
            Assert.True(cs.GetPoint("BINANCE.COM", "BTC", 7, Monitorable.M5) > 0);
            Assert.Equal(Monitorable.M5, cs.GetHighestSatisfiedInterval("BINANCE.COM", "BTC", 7)); // H1 never sampled
        }

        [Fact]
        public void Points_count_only_while_the_filter_holds()
        {
            var filter = Started();
            // IsTested(Ltc) shows that Ltc was evaluated and failed, rather than never being seen.
            Assert.True(filter.IsSatisfied(Eth) && !filter.IsSatisfied(Ltc) && filter.IsTested(Ltc));
            Assert.InRange(filter.GetPoint(Eth, Monitorable.M5), 0.01f, 100f);
            Assert.Equal(0f, filter.GetPoint(Ltc, Monitorable.M5));
            Assert.Equal(0f, Eth.GetPoint(filter, Monitorable.H1)); // not a monitored interval
        }

        [Fact]
        public void Filter_tags_rules()
        {
            Assert.Null(Operator.Set("SUD:D@H1", DataType.H1));              // a new filter needs a tag
            Assert.Null(Operator.Set("SUD:2X@H1", DataType.H1, "a"));         // does not parse
            var f = Operator.Set("SUD:D@H1", DataType.H1, "tag-a");
            Assert.Same(f, Operator.Set("sud:d@h1", DataType.H1, "tag-b"));   // same expression and feed: same filter
            Assert.NotSame(f, Operator.Set("SUD:D@H1", DataType.D1, "tag-a"));
            Assert.Contains(f, Operator.MatchAll("tag-a", "tag-b"));
            Assert.Empty(Operator.MatchAll("tag-a", "tag-unknown"));
            Assert.Contains(f, Operator.MatchAny("tag-b", "tag-unknown"));
            Assert.True(f.HasAllTags("tag-a", "tag-b") && !f.HasAnyTags("tag-unknown"));
            Assert.False(Operator.Unset(f, "tag-a"));                        // still tagged "tag-b"
            Assert.True(Operator.Has(f));
            Assert.True(Operator.Unset(f, "tag-b"));
            Assert.False(Operator.Has(f));
            // Once its last tag is removed, the filter is no longer held and reports no tags.
            Assert.Empty(f.GetTags());
        }

        [Fact]
        public void Reports_round_trip_through_protobuf_one_after_another()
        {
            // The helper builds a summary with one H1 price under the key "BTC/BINANCE.COM", base
            // before exchange, which GetPrice reads from exchange and base arguments.
            CoinSummary Coin(float price) => new CoinSummary
            {
                Prices = new Dictionary<string, Dictionary<DataType, float>> { ["BTC/BINANCE.COM"] = new Dictionary<DataType, float> { [DataType.H1] = price } },
            };
            var stream = new MemoryStream();
            // Two messages are written back to back into one stream, and reading them in the same
            // order checks that each Deserialize stops at its own message.
            Assert.True(new Summary { Data = new Dictionary<string, CoinSummary> { ["ETH"] = Coin(0.05f) } }.Serialize(stream));
            Assert.True(Coin(0.004f).Serialize(stream));
            stream.Position = 0;
            Assert.Equal(0.05f, Summary.Deserialize(stream).Data["ETH"].GetPrice("BINANCE.COM", "BTC", DataType.H1));
            Assert.Equal(0.004f, CoinSummary.Deserialize(stream).GetPrice("BINANCE.COM", "BTC", DataType.H1));
            // Three arbitrary bytes are not a valid summary and yield null rather than an
            // exception.
            Assert.Null(Summary.Deserialize(new byte[] { 1, 2, 3 }));
        }
    }
}
