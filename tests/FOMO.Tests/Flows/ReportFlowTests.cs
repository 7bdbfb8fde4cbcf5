using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DroidHost;
using FOMO.Tests.Host;
using IBot.Data;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.DB;
using telrizo.FOMO.Core.DTO;
using telrizo.FOMO.Core.ViewModels;
using Xunit;

namespace FOMO.Tests.Flows
{
	/// <summary>JOBS 5, 6, 11: the Summary and Notify tabs and the filter editor, behind the payment gate.</summary>
	public class ReportFlowTests
	{
		internal static void Until(Commands app, Func<bool> done, params string[] each)
		{
			for (int i = 0; i < 25 && !done(); i++)
				foreach (var c in each.Append("wait 1")) app.Run(c);
			Assert.True(done());
		}

		/// <summary>The Summary tab once its table has rows (the server's points come some seconds after its start).</summary>
		static Commands Summary(string email)
		{
			Sub_SummaryVM.RefinerData = null;
			var app = AppSession.AtHome(email);
			app.Run("nav Summary");
			Until(app, () => app.Run("screen").Contains("#txt_head"), "pull swipeRefreshLayout", "long listFetchTxt");
			return app;
		}

		static string[] Coins(string screen) => Regex.Matches(screen, "#txt_head \"  (\\w+) ").Select(m => m.Groups[1].Value).ToArray();

		/// <summary>A frame report made now (the server's feed is read some seconds after its start).</summary>
		internal static void Report(DataType type)
		{
			for (int i = 0; !AppSession.Server.MakeFrameReport(type); i++)
			{
				Assert.True(i < 30);
				System.Threading.Thread.Sleep(1000);
			}
		}

		static DataType[] Stored()
		{
			using (var db = new DBCtx()) return db.FrameReports.Select(p => (DataType)p.DataType).ToArray();
		}

		[Fact]
		public void SummaryShowsTheFeedsCoinsSortsByAColumnAndOpensACoin()
		{
			var app = Summary("rf-summary@fomo.example");
			// The price is the feed file's, so another feed file shows other prices.
			var line = File.ReadLines(Path.Combine(AppSession.Server.DataDir, "feed.txt")).First(l => l.StartsWith("BTC/USDT/"));
			var price = float.Parse(line.Split("M5;PRI:")[1].Split(' ')[0], CultureInfo.InvariantCulture).ToString();
			Assert.Contains("#txt_m5pri \"" + price + "\"", app.Run("screen"));
			app.Run("nav Summary");   // the tab shown: nothing changes
			Assert.EndsWith("RelativeLayout (gone)", app.Run("screen"));

			app.Run("tap hdr_abc");
			var screen = app.Run("screen");
			Assert.Contains("#hdr_abc \"COIN ↓\"", screen);
			var desc = Coins(screen);
			Assert.Equal(desc.OrderByDescending(c => c, StringComparer.Ordinal), desc);

			app.Run("tap hdr_abc");
			app.Run("pull swipeRefreshLayout");
			screen = app.Run("screen");
			Assert.Contains("#hdr_abc \"COIN ↑\"", screen);
			Assert.Equal(desc.Reverse(), Coins(screen));

			app.Run("row 1");
			Assert.StartsWith("== CoinReportHomeView ==", screen = app.Run("screen"));
			Assert.Contains("TextView \"" + desc.Last() + "\"", screen);
			app.Run("back");
			app.Run("row 2");                 // a signal row of that coin
			Assert.Contains("TextView \"" + desc.Last() + "\"", app.Run("screen"));
		}

		[Fact]
		public void NotifyTabShowsFrameReportsAsHtmlAndKeepsThemInTheDatabase()
		{
			Report(DataType.H1);
			var app = AppSession.AtHome("rf-notify@fomo.example");
			app.Run("nav Notify");
			// Within 30 s of a fetch the app hands out the fetched list again without storing; opening the tab anew fetches again.
			Until(app, () => Stored().Contains(DataType.H1), "wait 3", "nav Summary", "nav Notify");
			Assert.Matches("#webView text: .*H1 : \\d\\d:\\d\\d sent at .*ETH/BTC Price trend up bnc btx", app.Run("screen"));
			// The newest report of each frame is marked new (a white card).
			Assert.Contains("<div class=\"card\" style=\"background-color: #fff\" > <div class=\"title\">H1", Sub_FrameSignalsVM.Singleton.CurrentHtmlString);

			// Past the 30 s in which the fetched list is handed out again, a fetch that fails leaves the tab not busy.
			app.Run("wait 31");
			AppSession.Unreachable();
			app.Run("nav Summary");
			app.Run("nav Notify");
			Until(app, () => Sub_FrameSignalsVM.Singleton?.ParentVM?.IsLoadingMini == false);
			LocalStorage.Port = AppSession.Server.Port;
		}

		[Fact]
		public void FilterEditorPicksSavesRenamesPicksDeletesPresetsAndAppliesToTheSummary()
		{
			var app = Summary("rf-filter@fomo.example");
			app.Run("tap butt_filter");
			app.Run("tap butt_signals");
			app.Run("tap chk_all");           // none checked, then two of them
			app.Run("row 0");
			app.Run("row 2");
			app.Run("tap butt_done");
			app.Run("tap butt_exchs");
			app.Run("type txt_search bitrex.com");
			Assert.DoesNotContain("binance.com", app.Run("screen"));
			app.Run("row 0");
			app.Run("tap butt_done");         // with the search still typed: the choices it hides are kept
			foreach (var c in new[] { "tap butt_option", "press Save a new preset", "type txt_value mine", "tap butt_done",
				"tap butt_bases", "row 1", "tap butt_done" })
				app.Run(c);
			var picked = app.Run("screen");
			Assert.Contains("#butt_signals \"Daily strength; RSI oversold\"", picked);
			Assert.Contains("#butt_exchs \"binance.com\"\n  Button #butt_bases \"BTC\"", picked);

			// The rename stores the bases picked after the save.
			foreach (var c in new[] { "tap butt_option", "press Rename mine", "type txt_value ours", "tap butt_done" })
				app.Run(c);
			Assert.Contains("#butt_preset \"ours\"", app.Run("screen"));
			app.Run("tap butt_preset");
			app.Run("row 0");                 // No filter
			Assert.Contains("#butt_signals \"ALL SIGNALS\"", app.Run("screen"));
			app.Run("tap butt_preset");
			app.Run("row 1");
			Assert.Equal(picked.Replace("\"mine\"", "\"ours\""), app.Run("screen"));

			// A rename to the same name stores the changed filter too.
			foreach (var c in new[] { "tap butt_bases", "row 1", "tap butt_done", "tap butt_option", "press Rename ours", "type txt_value ours",
				"tap butt_done", "tap butt_preset", "row 0", "tap butt_preset", "row 1" })
				app.Run(c);
			Assert.Contains("#butt_bases \"ALL BASES\"", app.Run("screen"));
			foreach (var c in new[] { "tap butt_bases", "row 1", "tap butt_done" })
				app.Run(c);

			app.Run("tap butt_option");
			app.Run("press Delete ours");
			app.Run("press Yes, delete");
			app.Run("tap butt_preset");
			Assert.DoesNotContain("ours", app.Run("screen"));
			app.Run("back");
			app.Run("tap butt_done");
			// Only BTC markets on binance.com with the two signals; ADA and LTC had only the third.
			Until(app, () => !app.Run("screen").Contains("Price trend up"));
			Assert.Equal(new[] { "ETH", "XRP" }, Coins(app.Run("screen")).OrderBy(c => c));
			Assert.DoesNotMatch("USDT|btx", app.Run("screen"));

			// Backing out of the editor keeps the filter; a preset saved on Summary is not offered on Notify.
			foreach (var c in new[] { "tap butt_filter", "tap butt_signals", "tap chk_all", "tap butt_done", "tap butt_option",
				"press Save a new preset", "type txt_value summary-only", "tap butt_done", "back", "tap butt_filter" })
				app.Run(c);
			Assert.Contains("#butt_signals \"Daily strength; RSI oversold\"", app.Run("screen"));
			foreach (var c in new[] { "back", "nav Notify", "tap butt_filter", "tap butt_preset" })
				app.Run(c);
			Assert.Contains("No filter", app.Run("screen"));
			Assert.DoesNotContain("summary-only", app.Run("screen"));
			Sub_SummaryVM.RefinerData = null;
		}

		[Fact]
		public void NotifyFilterOfFramesAndMarketsAppliesWithoutSaving()
		{
			Report(DataType.M5);
			Report(DataType.H1);
			Sub_FrameSignalsVM.RefinerData = null;
			var app = AppSession.AtHome("rf-notify-filter@fomo.example");
			app.Run("nav Notify");
			Until(app, () => app.Run("screen").Contains("M5 : "), "nav Summary", "nav Notify");
			app.Run("tap butt_filter");
			foreach (var c in new[] { "tap butt_frames", "tap chk_all", "type txt_search h1", "row 0", "type txt_search", "tap butt_done",
				"tap butt_markets", "tap chk_all", "type txt_search eht", "row 0", "type txt_search", "tap butt_done" })
				app.Run(c);
			var screen = app.Run("screen");
			Assert.Contains("#butt_frames \"H1\"\n  Button #butt_markets \"ETH\"", screen);
			app.Run("tap butt_done");
			Assert.Contains("dialog \"Unsaved changes\": Save as new preset", app.Run("screen"));
			app.Run("press No, just display result");
			Until(app, () => !app.Run("screen").Contains("M5 : "));
			screen = app.Run("screen");
			Assert.Contains("H1 : ", screen);
			Assert.Equal(new[] { "ETH/BTC", "ETH/USDT" }, Regex.Matches(screen, "\\w+/\\w+").Select(m => m.Value).Distinct().OrderBy(p => p));

			// A pushed report is inserted under the filter.
			var shown = Sub_FrameSignalsVM.Singleton.ALL_HTMLS.Count;
			Report(DataType.M5);
			BackgroundFlowTests.PushReport(app);
			Until(app, () => Sub_FrameSignalsVM.Singleton.ALL_HTMLS.Count > shown);
			app.Run("wait 1");
			Assert.DoesNotContain("M5 : ", app.Run("screen"));

			// Widened back to all frames and markets, the H1 reports show their other markets again.
			foreach (var c in new[] { "tap butt_filter", "tap butt_frames", "tap chk_all", "tap chk_all", "tap butt_done", "tap butt_markets",
				"tap chk_all", "tap chk_all", "tap butt_done", "tap butt_done", "press No, just display result" })
				app.Run(c);
			Until(app, () => app.Run("screen").Contains("M5 : "));
			var h1 = Regex.Split(app.Run("screen"), "(?=[MHD]\\d : )").Where(c => c.StartsWith("H1"));
			Assert.Contains(h1.SelectMany(c => Regex.Matches(c, "\\w+/\\w+")), m => !m.Value.StartsWith("ETH/"));
			Sub_FrameSignalsVM.RefinerData = null;
		}

		[Fact]
		public void PresetSyncKeepsTheHigherVersionOnEachSide()
		{
			var app = AppSession.AtHome("rf-sync@fomo.example");
			var user = LocalStorage.StoredUserID;
			var a = new DBRefinerSet { UserID = user, Name = "a-old", Version = 1 };
			var b = new DBRefinerSet { UserID = user, Name = "b-here", Version = 5 };
			using (var db = new DBCtx()) { db.RefinerSets.AddRange(a, b); db.SaveChanges(); }
			// Another device of the user sent both presets with other versions.
			Task.Run(() => BackEndServices.SyncRefiners(new[] {
				new RefinerSetData { Id = a.ID, UserID = user, Name = "a-new", Version = 2 },
				new RefinerSetData { Id = b.ID, UserID = user, Name = "b-there", Version = 3 } })).Wait();

			RefinerOperators.Sync();
			Until(app, () => { using (var db = new DBCtx()) return db.RefinerSets.Any(p => p.Name == "a-new"); });
			using (var db = new DBCtx()) Assert.Equal(5, db.RefinerSets.Single(p => p.ID == b.ID).Version);
			Assert.Contains(Task.Run(BackEndServices.GetRefinerSets).Result, p => p.Id == b.ID && p.Name == "b-here");
		}
	}
}
