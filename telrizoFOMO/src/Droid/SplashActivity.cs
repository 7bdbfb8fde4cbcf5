/*
 * Launcher activity that shows a splash theme and a blank layout while the MvvmCross setup runs.
 * NoHistory keeps it out of the back stack. It also holds static settings for where local app data
 * is stored.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Views;
using telrizo.FOMO.Core;
using telrizo.FOMO.Droid.Views;
using MvvmCross.Droid.Support.V7.AppCompat;
using Object = Java.Lang.Object;

namespace telrizo.FOMO.Droid
{
    [Activity(Label = "@string/app_name"
        , Theme = "@style/telrizo.FOMO.Splash"
        , NoHistory = true
        , Icon = "@mipmap/ic_launcher"
        , MainLauncher = true
    )]
    public class SplashActivity : MvxSplashScreenAppCompatActivity
    {
        /// <summary>
        /// When set, GetLocalWorkDir keeps the app's data under externalPath instead of the
        /// personal folder.
        /// </summary>
        public static bool external;
        public static string externalPath;

        /// <summary>
        /// The blank_view layout is what the splash screen displays until setup finishes.
        /// </summary>
        public SplashActivity() : base(Resource.Layout.blank_view)
        {
        }
    }
}
