/*
 * Tests the report filter, fuzzy search, the choices view model and the summary sort on reports
 * built in memory, with no platform service. Frame builds the report from grouped rows and then
 * attaches exchange codes. ApplyFilter both returns the frames it keeps and sets their
 * FilterChildren, which the later assertions and ToHtml read. Searches update their lists
 * asynchronously, so Until polls for the expected state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IBot.Data;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.UIModels;
using telrizo.FOMO.Core.ViewModels;
using telrizo.FOMO.DTO;
using Xunit;

namespace FOMO.Tests.Core
{
    /// <summary>Core rules that need no platform service (no data folder, toast or server).</summary>
    public class CoreRulesTests
    {
        /// <summary>
        /// Rows are grouped by pair, so each pair becomes one market with one signal per bot.
        /// </summary>
        static FrameReportHtml Frame(DataType type, params (string pair, string bot, string exch)[] rows)
        {
            var frd = new FrameReportData
            {
                DataType = type, DataTime = DateTime.UtcNow, ReportTime = DateTime.UtcNow,
                MarketReports = rows.GroupBy(r => r.pair).Select(g => new MarketReportData
                {
                    PairName = g.Key,
                    SignalReports = g.Select(r => new SignalReportData { SignalConfigName = r.bot, Exchanges = new string[0] }).ToArray()
                }).ToArray()
            };
            var html = new FrameReportHtml(frd);
            // Exchanges are added as codes, as BotReportHtml keeps them (its own mapping reads the exchange list).
            foreach (var m in html.Children)
                foreach (var b in m.Children)
                    b.Children.Add(new ExchangeHtml(rows.First(r => r.pair == m.pairName && r.bot == b.botName).exch, "", ref html.DIC));
            return html;
        }

        static RefinerItemData On(string title) => new RefinerItemData(title);
        /// <summary>
        /// Off uses the constructor that takes the checked flag, with the flag false. On relies on
        /// the title-only constructor.
        /// </summary>
        static RefinerItemData Off(string title) => new RefinerItemData(0, title, false);

        [Fact]
        public async Task Refiner_filter_keeps_checked_frames_coins_bases_and_bots()
        {
            var m5 = Frame(DataType.M5, ("ADA/BTC", "RSI", "btx"), ("ETH/USDT", "MACD", "bnc"));
            var h1 = Frame(DataType.H1, ("ETH/USDT", "RSI", "bnc"));
            var all = new[] { m5, h1 }.ToList();

            // M5 is checked and H1 is not, so only the M5 frame is kept.
            var r = new RefinerSetContentData_SumSignal_v1 { Frames = new[] { On("M5"), Off("H1") } };
            Assert.True(r.NeedFilter());
            Assert.Equal(new[] { m5 }, await FrameReportHtml.ApplyFilter(r, null, all));

            // An unchecked base drops its markets, and a frame left with no market is dropped.
            r = new RefinerSetContentData_SumSignal_v1 { BaseCs = new[] { On("BTC"), Off("USDT") } };
            // The H1 frame holds only ETH/USDT. Once USDT is dropped it has no market left, so the
            // frame goes.
            Assert.Equal(new[] { m5 }, await FrameReportHtml.ApplyFilter(r, null, all));
            Assert.Equal(new[] { "ADA/BTC" }, m5.FilterChildren.Select(p => p.pairName));
            Assert.Contains("ADA/BTC", m5.ToHtml());
            Assert.DoesNotContain("ETH/USDT", m5.ToHtml());

            // Bots filter by name; a coin to display replaces the checked coin list.
            r = new RefinerSetContentData_SumSignal_v1 { Bots = new[] { On("RSI"), Off("MACD") }, MarkCs = new[] { On("ADA") } };
            // With no coin given, only ADA is checked, so m5 keeps ADA/BTC with RSI. The H1 frame
            // has only ETH, which is not checked, so it is dropped.
            Assert.Equal(new[] { m5 }, await FrameReportHtml.ApplyFilter(r, null, all));
            // With "ETH", the coin list becomes just ETH. m5's ETH/USDT comes from the unchecked
            // MACD bot, so m5 goes, while h1's ETH/USDT comes from RSI and stays.
            Assert.Equal(new[] { h1 }, await FrameReportHtml.ApplyFilter(r, "ETH", all));
            Assert.Equal(new[] { "ETH/USDT" }, h1.FilterChildren.Select(p => p.pairName));
        }

        [Fact]
        public async Task Refiner_news_only_keeps_frames_marked_new()
        {
            var a = Frame(DataType.M5, ("ADA/BTC", "RSI", "btx"));
            var b = Frame(DataType.M5, ("ADA/BTC", "RSI", "btx"));
            a.State = States.New;
            var newsOnly = new RefinerSetContentData_SumSignal_v1() { NewsOnly = true };
            Assert.Equal(new[] { a }, await FrameReportHtml.ApplyFilter(newsOnly, null, new[] { a, b }.ToList()));
            // Only the frame marked new gets a background colour in its HTML.
            Assert.Contains("background-color: #fff", a.ToHtml());
            Assert.DoesNotContain("background-color", b.ToHtml());
        }

        /// <summary>
        /// Similarity is one minus the distance over the longer length. KRAEKN scores 1 − 1/6 ≈
        /// 0.83 and BTC/ETH scores 1 − 2/3 ≈ 0.33, each checked against 0.6.
        /// </summary>
        [Theory]
        [InlineData("BITREX", "BITTREX", true)]   // one deletion: 1 - 1/7
        [InlineData("KRAEKN", "KRAKEN", true)]    // adjacent swap costs 1
        [InlineData("BTC", "ETH", false)]
        [InlineData("BIN", "BINANCE", false)]     // 1 - 4/7 is under 0.6
        public void Levenshtein_search_matches_above_the_fuzz(string word, string title, bool match)
        {
            Assert.Equal(match, LevenshteinDistance.Search(word, title, 0.6, out _));
        }

        [Fact]
        public async Task Choices_search_is_fuzzy_and_case_blind_and_empty_shows_all()
        {
            var vm = new Editor_ChoicesVM(null);
            vm.Prepare((0.6, new[] { new RefinerItemData("Bittrex"), new RefinerItemData("Binance"), new RefinerItemData("Kraken") }));
            // The choices come back sorted by title, whatever order they were given in.
            Assert.Equal(new[] { "Binance", "Bittrex", "Kraken" }, vm.Choices.Select(p => p.Title));

            // "bitrex" matches Bittrex with one letter missing and in a different case. Binance
            // and Kraken fall under the threshold.
            vm.CurSearch = "bitrex";
            Assert.True(await Until(() => vm.Choices.Count == 1));
            Assert.Equal("Bittrex", vm.Choices[0].Title);

            // An empty search brings back all three choices.
            vm.CurSearch = "";
            Assert.True(await Until(() => vm.Choices.Count == 3));
        }

        [Fact]
        public void Summary_sort_column_tap_flips_only_the_sorted_column()
        {
            var vm = new Sub_SummaryVM();
            ((_BaseSubViewVM<HomeVM>)vm).ParentVM = new HomeVM(null);

            vm.SortCommand.Execute("At");    // At is the default column: direction flips to ascending
            Assert.Equal("@ ↑", vm.AtHeader);
            vm.SortCommand.Execute("M5Pt");  // another column keeps the direction
            Assert.Equal(("@", "P5 ↑"), (vm.AtHeader, vm.M5PtHeader));
            // The sorted column's colour is #888888, and other columns are transparent.
            Assert.Equal(("#00000000", "#888888"), (vm.ColAt, vm.ColM5Pt));
            vm.SortCommand.Execute("M5Pt");
            Assert.Equal("P5 ↓", vm.M5PtHeader);
            vm.SortCommand.Execute("Price"); // unknown key: nothing changes
            // The ABC column keeps its plain "COIN" header.
            Assert.Equal(("P5 ↓", "COIN"), (vm.M5PtHeader, vm.ABCHeader));
        }

        static async Task<bool> Until(Func<bool> ok)
        {
            // Polls up to 200 times at 10 ms, about 2 s. It then returns the last check, so the
            // caller can assert on it.
            for (int i = 0; i < 200 && !ok(); i++) await Task.Delay(10);
            return ok();
        }
    }
}
