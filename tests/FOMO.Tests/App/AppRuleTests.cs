/*
 * Runs platform services against a throwaway data folder. xUnit builds a new instance for each
 * test, so the constructor points the splash activity's external path and the host's data folder
 * at a fresh temp directory before every test. Dispose puts the previous data folder back and
 * deletes the directory. The tests cover stored settings, tracking of the current activity, the
 * debug level read from marker files, notification channels and tap targets, and the colour
 * converters together with their shared drawable cache.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using telrizo.FOMO;
using telrizo.FOMO.Core;
using telrizo.FOMO.Droid;
using telrizo.FOMO.Droid.Helpers;
using telrizo.FOMO.Droid.Views;
using Xunit;

namespace FOMO.Tests.App
{
    /// <summary>
    /// telrizoFOMO's platform services and the rules they keep, on the Android stand-in. The app's data
    /// folder (SplashActivity's external path) and the stand-in's sdcard are a fresh temp folder
    /// per test.
    /// </summary>
    public class AppRuleTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each test instance gets its own
        /// folder name. FullName makes the path absolute.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "fomo-app-" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// The old value is captured here, before the constructor overwrites it, so that Dispose
        /// can restore it.
        /// </summary>
        readonly string oldDataDir = AndroidHost.DataDir;

        public AppRuleTests()
        {
            SplashActivity.external = true;
            SplashActivity.externalPath = dir;
            AndroidHost.DataDir = dir;
            // A new Application is made only when there is no context yet, so later tests reuse
            // the one that already exists.
            if (Application.Context == null)
                new Application();
        }

        public void Dispose()
        {
            // The static flag is reset here so that it no longer sends later code to the folder
            // deleted below.
            SplashActivity.external = false;
            AndroidHost.DataDir = oldDataDir;
            // The delete is recursive, so the Cacher subfolder and any marker files written into
            // the folder go with it.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void SettingIsStoredInTheAppDataFolderAndReadBack()
        {
            LocalStorage.StoredUsername = "ann@mail.example";

            Assert.Equal("ann@mail.example", LocalStorage.StoredUsername);
            // Storing one setting leaves exactly one file under Cacher in this test's folder.
            Assert.Single(Directory.GetFiles(Path.Combine(dir, "Cacher")));
        }

        [Fact]
        public void CurActiDropsFinishedActivitiesAndGivesTheLatestLiveOne()
        {
            Activity a = new Activity(), b = new Activity(), c = new Activity();
            DroidApp.CurActi = a;
            DroidApp.CurActi = b;
            DroidApp.CurActi = c;

            // Finishing the newest activity makes the getter fall back to the activity set just
            // before it.
            c.Finish();
            Assert.Same(b, DroidApp.CurActi);
            b.Finish();
            Assert.Same(a, DroidApp.CurActi);
            // The last one is finished as well, so none of this test's activities stays live.
            a.Finish();
        }

        /// <summary>
        /// No marker gives 0 and each marker alone gives its own number. With both present the
        /// result is 2, so the higher marker wins.
        /// </summary>
        [Theory]
        [InlineData(new string[0], 0)]
        [InlineData(new[] { "debug1.txt" }, 1)]
        [InlineData(new[] { "debug2.txt" }, 2)]
        [InlineData(new[] { "debug1.txt", "debug2.txt" }, 2)]
        public void DebugLevelComesFromTheMarkerFilesOnTheSdcard(string[] files, int level)
        {
            // The files are empty because only their presence is read.
            foreach (var f in files)
                File.WriteAllText(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, f), "");

            Assert.Equal(level, new GetDebugLevel().Process());
        }

        [Theory]
        [InlineData(LocalNotifyingPurpose.Alert, NotificationImportance.Max, typeof(SplashActivity))]
        [InlineData(LocalNotifyingPurpose.ProcessingIndicator_Technical, NotificationImportance.Max, typeof(HomeView))]
        [InlineData(LocalNotifyingPurpose.None, NotificationImportance.Low, null)]
        public void EachPurposeGetsItsChannelAndTapTarget(LocalNotifyingPurpose purpose, NotificationImportance importance, Type target)
        {
            new LocalNotifying().Show("Title", "Message", -5, purpose);

            var shown = AndroidHost.Notifications.Last();
            // A negative id becomes 0; None falls back to the Default channel.
            Assert.Equal(0, shown.Id);
            Assert.Equal("elvino.FOMO." + (purpose == LocalNotifyingPurpose.None ? LocalNotifyingPurpose.Default : purpose), shown.ChannelId);
            var manager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            // Importance is read from the channel the manager holds: Max for Alert and for the
            // processing indicator, Low for the Default channel that None falls back to.
            Assert.Equal(importance, manager.GetNotificationChannel(shown.ChannelId).Importance);
            // For None the notification has no content intent, so the null-conditional gives null,
            // which matches the null target.
            Assert.Equal(target, shown.ContentIntent?.Intent.Component.Class.Type);
        }

        [Theory]
        [InlineData("#FF8000", 255, 128, 0)]
        [InlineData(null, 255, 0, 255)]
        [InlineData("not a colour", 255, 0, 255)]
        public void ColourStringsParseElseShowMagenta(string value, int r, int g, int b)
        {
            // The static colour conversion and the drawable converter are checked side by side,
            // and the drawable must carry the same colour.
            var color = MvxStringToColorValueConverter.Convert(value);
            var drawable = (ColorDrawable)new MvxStringToColorDrawableValueConverter().Convert(value, typeof(Drawable), null, CultureInfo.InvariantCulture);

            Assert.Equal((r, g, b), (color.R, color.G, color.B));
            // ToArgb includes alpha, so the drawable's opacity must match too.
            Assert.Equal(color.ToArgb(), drawable.Color.ToArgb());
        }

        [Fact]
        public void ColourDrawableIsSharedPerColourString()
        {
            var converter = new MvxStringToColorDrawableValueConverter();

            // Two separate converter instances return the same drawable for the same string, so
            // the cache is shared across instances and keyed by the colour string.
            Assert.Same(converter.Convert("#123456", typeof(Drawable), null, CultureInfo.InvariantCulture),
                new MvxStringToColorDrawableValueConverter().Convert("#123456", typeof(Drawable), null, CultureInfo.InvariantCulture));
        }
    }
}
