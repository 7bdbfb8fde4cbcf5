using System;
using System.IO;
using System.Linq;
using Android.Runtime;
using FOMO.Tests.Host;
using telrizo.FOMO.Droid;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.DB;
using telrizo.FOMO.Core.UIModels;
using telrizo.FOMO.Core.ViewModels;
using Xunit;

namespace FOMO.Tests.Flows
{
	/// <summary>JOBS 7-10: the Hints, News and Settings tabs and the coin screen, tried behind the payment gate.</summary>
	public class ContentFlowTests
	{
		static string NewEmail() => "content-" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@fomo.example";

		/// <summary>Opens the coin screen as a Summary row's tap does (CoinReportHomeVM.Show navigates with the row's detail).</summary>
		static DroidHost.Commands AtCoin(string coin)
		{
			var app = AppSession.AtHome(NewEmail());
			CoreApp.CurMainVM.NavTo<CoinReportHomeVM, UICoinReportDetailed>(new UICoinReportDetailed(coin, "BTC", "Binance", null, null, null, null, null, null, null));
			Assert.StartsWith("== CoinReportHomeView ==", app.Run("screen"));
			return app;
		}

		[Fact]
		public void HintsTabShowsAnalysisSignalsAndVideos()
		{
			var app = AppSession.AtHome(NewEmail());
			app.Run("nav Hints");
			var analysis = app.Run("screen");
			Assert.Contains("\"ETH/BTC weekly outlook\"", analysis);
			Assert.DoesNotContain("BTC holds above support", analysis);   // not in category 639
			app.Run("tap butt_hints");
			Assert.Matches("row 0: TextView \"ADA\".*Stop Loss: 8E-06\"\n *row 1: TextView \"ETH\"", app.Run("screen"));
			app.Run("tap butt_vids");
			Assert.Matches("row 0: TextView \"Reading the summary table\".*\n *row 1: TextView \"Filter presets\"", app.Run("screen"));
			Assert.InRange(DateTime.Now - LocalStorage.LastGetVideos, TimeSpan.Zero, TimeSpan.FromMinutes(1));   // the next 6 hours ask no more
		}

		[Fact]
		public void NewsTabListsCategoriesThenArticlesAndOpensAnArticleLink()
		{
			var app = AppSession.AtHome(NewEmail());
			app.Run("nav News");
			var news = app.Run("screen");
			// Child categories only (Blog is a parent), newest first, each with its newest post.
			Assert.Matches("row 0: .*\"Blog/ Market news\" \\| TextView #txt_2 \"New listings this week\"\n *row 1: .*\"Blog/ Analysis\" \\| TextView #txt_2 \"ETH/BTC weekly outlook\"\n *RelativeLayout", news);

			app.Run("row 0 img_1");
			Assert.Matches("== NewsSingleCategoryView ==\nTextView #txt_title \"Blog/ Market news\"(.|\n)*row 0: TextView \"New listings this week\".*\n *row 1: TextView \"BTC holds above support\"", app.Run("screen"));
			app.Run("row 1");
			Assert.Contains("WebView url https://news.example/5001", app.Run("screen"));

			var none = new NewsSingleCategoryVM(null) { Loaded = () => { } };   // opened without a category: an empty list
			none.Prepare(null);
			Assert.Empty(none.Collection);
			Assert.False(none.IsLoading);
		}

		[Fact]
		public void SettingsKeepMuteShowOwnCodeOpenDebugPageAndLogOut()
		{
			var email = NewEmail();
			var app = AppSession.AtHome(email);
			app.Run("nav Settings");
			var settings = app.Run("screen");
			var code = AppSession.Server.FindUser(email).RefCode;
			Assert.Contains("#txt_refcode \"" + code + "\"", settings);
			app.Run("tap butt_share");
			Assert.Contains("shared text/plain: " + code, app.Run("screen"));
			app.Run("tap switch_mute");
			Assert.True(LocalStorage.Mute);

			app.Start(Path.GetDirectoryName(Xamarin.Essentials.FileSystem.AppDataDirectory));   // the next start
			app.Run("nav Settings");
			Assert.Contains("#switch_mute \"Sound\" [ ]", app.Run("screen"));
			app.Run("type txt_debugcode 56");
			Assert.StartsWith("== HomeView ==", app.Run("screen"));
			app.Run("type txt_debugcode 566");
			Assert.StartsWith("== DebugView ==", app.Run("screen"));

			app.Run("back");
			foreach (var c in new[] { "nav Summary", "tap butt_filter", "tap butt_option", "press Save a new preset",
				"type txt_value A1", "tap butt_done" })
				app.Run(c);
			Assert.Contains("#butt_preset \"A1\"", app.Run("screen"));
			app.Run("tap butt_done");   // A1 stays picked on the Summary tab
			ReportFlowTests.Report(IBot.Data.DataType.M5);
			ReportFlowTests.Until(app, () => DBCtx.Process(db => db.FrameReports.Count()) > 0, "nav Notify", "nav Summary");
			app.Run("nav Settings");
			app.Run("tap butt_logout");
			Assert.StartsWith("== LoginView ==", app.Run("screen"));
			Assert.Equal(0, DBCtx.Process(db => db.FrameReports.Count() + db.SignalConfigs.Count() + db.RefinerSets.Count()));
			app.Start(Path.GetDirectoryName(Xamarin.Essentials.FileSystem.AppDataDirectory));   // logged out for good
			Assert.StartsWith("== LoginView ==", app.Run("screen"));

			// The next user on this phone is offered none of the presets of the user who logged out, nor the one picked.
			AppSession.AtHome(NewEmail(), app);
			app.Run("nav Summary");
			app.Run("tap butt_filter");
			Assert.DoesNotContain("\"A1\"", app.Run("screen"));
			app.Run("tap butt_preset");
			Assert.DoesNotContain("\"A1\"", app.Run("screen"));
		}

		[Fact]
		public void CoinScreenShowsSignalsChartCalendarAndLinks()
		{
			var app = AtCoin("ETH");
			app.Run("nav Signals");
			app.Run("nav Signals");   // the tab shown: nothing changes
			var signals = app.Run("screen");
			Assert.EndsWith("RelativeLayout (gone)", signals);   // the busy overlay is down
			Assert.Contains("ETH/BTC", signals);
			Assert.DoesNotContain("ADA/BTC", signals);   // only this coin's reports

			app.Run("nav Chart");
			app.Run("tap butt_filter");
			app.Run("tap butt_exchs");
			app.Run("row 7");   // Bittrex
			app.Run("tap butt_bases");
			app.Run("type txt_search usdt");
			app.Run("row 0");
			app.Run("tap butt_done");
			Assert.Contains("TextView \"ETH / USDT @ BITTREX\"", app.Run("screen"));
			Assert.Contains("\"BITTREX:ETHUSDT\"", ((Android.Webkit.WebView)AndroidHost.Top.FindViewById(Resource.Id.webView)).Data);
			foreach (var c in new[] { "tap butt_filter", "tap butt_bases", "back", "tap butt_done" })   // a cancelled pick keeps the base
				app.Run(c);
			Assert.Contains("TextView \"ETH / USDT @ BITTREX\"", app.Run("screen"));

			app.Run("nav Calendar");
			Assert.Matches("row 0: TextView \"Fork/Swap\"\n *row 1: TextView \"Exchange\"", app.Run("screen"));
			app.Run("row 1");
			var events = app.Run("screen");
			Assert.Contains("row 0: TextView \"ETH listed on a new exchange\"", events);
			Assert.DoesNotContain("row 1", events);
			app.Run("row 0");
			Assert.Contains("WebView url https://ethereum.org", app.Run("screen"));

			app.Run("back");
			app.Run("back");
			app.Run("nav Links");
			Assert.Matches("row 0: TextView \"Binance\" \\| TextView \"https://www.binance.com\"\n *row 1: TextView \"Bittrex\"", app.Run("screen"));
		}

		[Fact]
		public void CalendarOfACoinWithoutEventsSaysSo()
		{
			// the feed's XRP link names an event the calendar no longer holds
			var app = AtCoin("XRP");
			app.Run("nav Calendar");
			Assert.DoesNotContain("row 0", app.Run("screen"));
			Assert.Contains("No CoinmarketCal event for XRP", app.Run("toasts"));

			var none = new CoinMarketCalCateVM(null) { Loaded = () => { } };   // opened without a category: an empty list
			none.Prepare(null);
			Assert.Empty(none.Collection);
			Assert.False(none.IsLoading);
		}
	}
}
