using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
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
	/// <summary>JOBS 12-13: the scheduled jobs and the push messages, through DroidHost against the server stand-in.</summary>
	public class BackgroundFlowTests
	{
		const string ReportPush = "push {\"Title\":\"R\",\"Content\":\"r\",\"DataContent\":\"{\\\"Type\\\":3}\"}";

		static FomoServer.Server Server => AppSession.Server;

		/// <summary>JobHub schedules each job a few seconds after the start.</summary>
		static void JobsScheduled(Commands app)
		{
			for (int i = 0; i < 30 && AndroidHost.Jobs.Count < 3; i++) app.Run("wait 0.5");
		}

		static void Until(Commands app, Func<bool> done)
		{
			for (int i = 0; i < 50 && !done(); i++) app.Run("wait 0.2");
			Assert.True(done());
		}

		/// <summary>Runs the app's own call off the UI thread (its continuations would wait for the UI loop).</summary>
		static T Get<T>(Func<Task<T>> call) => Task.Run(call).Result;

		static string[] StoredReportTypes()
		{
			using (var db = new DBCtx()) return db.FrameReports.Select(p => p.DataType).Distinct().ToList().Select(t => ((DataType)t).ToString()).ToArray();
		}

		/// <summary>A report push; the app fetches at most once in 15 s, so it comes 16 s after any earlier one of the process.</summary>
		internal static void PushReport(Commands app)
		{
			app.Run("wait 16");
			Assert.Equal("delivered", app.Run(ReportPush));
		}

		[Fact]
		public void JobHubSchedulesTheThreeJobsPeriodicallyAtEveryStart()
		{
			var app = AppSession.NewApp();
			JobsScheduled(app);
			Assert.Equal(new[] { "7678 SendPushIdJob", "7679 SyncRefinersJob", "7680 CheckSessionCredJob" },
				AndroidHost.Jobs.Select(j => j.Id + " " + j.Service.Class.Type.Name).OrderBy(x => x));
			Assert.All(AndroidHost.Jobs, j => Assert.True(j.IsPeriodic && j.IntervalMillis == 16 * 60000 && j.IsPersisted));
		}

		[Fact]
		public void SessionCheckLeavesAValidCredentialAndLogsOutWhenTheServerForgetsIt()
		{
			var app = AppSession.AtHome("bg-session@fomo.example");
			JobsScheduled(app);
			Assert.Contains("ran job 7680 CheckSessionCredJob", app.Run("jobs"));
			Assert.StartsWith("== HomeView ==", app.Run("screen"));

			Assert.True(Server.ForgetCredential(LocalStorage.CredentialID));
			app.Run("jobs");
			Assert.StartsWith("== LoginView ==", app.Run("screen"));
		}

		[Fact]
		public void PresetSyncSendsLocalPresetsAndStoresTheServersMerge()
		{
			var app = AppSession.AtHome("bg-presets@fomo.example");
			var user = LocalStorage.StoredUserID;
			// Another device of the user has sent its preset; this device holds one not sent yet.
			Get(() => BackEndServices.SyncRefiners(new[] { new RefinerSetData { Id = DateTime.UtcNow.Ticks, UserID = user, Name = "tablet", Version = 1 } }));
			using (var db = new DBCtx())
			{
				db.RefinerSets.Add(new DBRefinerSet { UserID = user, Name = "phone", Version = 1 });
				db.SaveChanges();
			}
			JobsScheduled(app);
			app.Run("jobs");

			Until(app, () => Get(BackEndServices.GetRefinerSets).Any(p => p.Name == "phone"));
			Until(app, () => { using (var db = new DBCtx()) return db.RefinerSets.Any(p => p.Name == "tablet"); });
		}

		[Fact]
		public void SendPushIdJobCompletesTheUserWithTheToken()
		{
			var app = AppSession.AtHome("bg-pushid@fomo.example");
			JobsScheduled(app);
			app.Run("jobs");
			Until(app, () => Server.FindUser("bg-pushid@fomo.example").Notes == "Job.SendPushId");
			Assert.Equal(AndroidHost.PushToken, Server.FindUser("bg-pushid@fomo.example").PushId);

			AppSession.Unreachable();   // a server that can't be reached fails the job quietly
			Assert.DoesNotContain("app error", app.Run("jobs") + app.Run("wait 2"));
			LocalStorage.Port = Server.Port;
		}

		[Fact]
		public void TokenRefreshCompletesTheUserWithTheNewToken()
		{
			var app = AppSession.AtHome("bg-token@fomo.example");
			var old = AndroidHost.PushToken;
			Assert.StartsWith("new push token", app.Run("token"));
			Until(app, () => Server.FindUser("bg-token@fomo.example").Notes == "Firebase.OnTokenRefresh");
			Assert.Equal(AndroidHost.PushToken, Server.FindUser("bg-token@fomo.example").PushId);
			Assert.NotEqual(old, AndroidHost.PushToken);
		}

		[Fact]
		public void NodataPushShowsItsTitleAndContent()
		{
			var app = AppSession.NewApp();
			app.Run("push {\"Title\":\"Hi\",\"Content\":\"Hello\",\"DataContent\":\"nodata\"}");
			Assert.Equal("0: [0] Hi: Hello", app.Run("notifications"));
		}

		[Fact]
		public void PushesOfOtherTypesOrWithoutReadableDataContentShowNothing()
		{
			var app = AppSession.NewApp();
			Assert.True(Server.MakeFrameReport(DataType.M5));
			app.Run("push {\"Title\":\"S\",\"Content\":\"s\",\"DataContent\":\"{\\\"Type\\\":0}\"}");
			app.Run("push {\"Title\":\"Hi\",\"Content\":\"Hello\"}");
			app.Run("push {\"Title\":\"Hi\",\"Content\":\"Hello\",\"DataContent\":\"{not json\"}");
			app.Run("wait 2");
			Assert.Equal("(none)", app.Run("notifications"));
		}

		[Fact]
		public void ReportPushRaisesOneNotificationPerNewReport()
		{
			var app = AppSession.AtHome("bg-report@fomo.example");
			Assert.True(Server.MakeFrameReport(DataType.M5));
			PushReport(app);
			Until(app, () => app.Run("notifications").Contains("] M5 ("));
			// One per report; a newer report of the same frame replaces that frame's notification.
			var shown = app.Run("notifications").Split('\n').Select(l => l.Split(' ')[2]).OrderBy(t => t);
			Assert.Equal(StoredReportTypes().OrderBy(t => t), shown);
		}

		[Fact]
		public void ReportPushWithMuteOnRaisesNoNotification()
		{
			var app = AppSession.AtHome("bg-mute@fomo.example");
			app.Run("nav Settings");
			app.Run("tap switch_mute");
			Assert.True(Server.MakeFrameReport(DataType.M5));
			PushReport(app);
			Until(app, () => StoredReportTypes().Contains("M5"));
			app.Run("wait 1");
			Assert.Equal("(none)", app.Run("notifications"));
		}

		[Fact]
		public void ReportPushWithTheNotifyTabOpenInsertsTheReportAtTheTop()
		{
			var app = AppSession.AtHome("bg-notify@fomo.example");
			app.Run("nav Notify");
			Until(app, () => Sub_FrameSignalsVM.Singleton?.ParentVM.IsLoadingMini == false);   // the tab's own fetch is done
			var tab = Sub_FrameSignalsVM.Singleton;
			var shown = tab.ALL_HTMLS.ToList();
			Assert.True(Server.MakeFrameReport(DataType.M5));
			PushReport(app);   // within 30 s of the tab's own fetch: only the new reports are inserted
			Until(app, () => tab.ALL_HTMLS.Count > shown.Count);
			var top = tab.ALL_HTMLS[0];
			Until(app, () => app.Run("screen").Contains("text: " + top.dataType + " : " + top.dataTime));
			// Reports the server made meanwhile come with the pushed one; all stand above the reports shown before, each once.
			var added = tab.ALL_HTMLS.Count - shown.Count;
			Assert.True(tab.ALL_HTMLS.Skip(added).SequenceEqual(shown), "the reports shown before are not below the new ones");
			Assert.Equal(DBCtx.Process(db => db.FrameReports.Count()), tab.ALL_HTMLS.Count);
			Assert.Equal("(none)", app.Run("notifications"));
			Assert.Empty(AndroidHost.Errors);
		}
	}
}
