/*
 * Android application class for the MvvmCross app. Its constructor starts delayed job scheduling
 * through JobHub, and OnCreate prepares the core before the MvvmCross base setup runs. CurActi
 * keeps a static stack of activities. Both its getter and setter first drop entries that are
 * destroyed or finishing. The setter then pushes the new activity, and the getter returns the
 * newest one. The class also holds the Google OAuth constants.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using MvvmCross.Platforms.Android.Core;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using telrizo.FOMO.Core;
using PelneVan.Core;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Views;
using Android.Content;
using Android.Support.V4.Content;
using Java.IO;
using Java.Lang;
using Javax.Net;
using Javax.Net.Ssl;
using Object = Java.Lang.Object;

namespace telrizo.FOMO.Droid
{
    [Application]
    public class DroidApp : MvxAppCompatApplication<MvxAppCompatSetup<CoreApp>, CoreApp>
    { 
        public DroidApp(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            // Each job registration awaits its own delay, so this call returns at once and jobs
            // are scheduled some seconds after the process starts.
            JobHub.RegisterJobs(this);
        }

        /// <summary>
        /// The core (DI, database, version tracking) is started before any activity or service
        /// of the process runs.
        /// </summary>
        public override void OnCreate()
        {
            CoreApp.PreInitialize();
            base.OnCreate();
        }

        #region Activity Routines
        /// <summary>
        /// Other code, such as PopupDialog, reads this to find an activity to attach UI to. If
        /// pruning leaves the list empty, acs[-1] throws ArgumentOutOfRangeException.
        /// </summary>
        public static Android.App.Activity CurActi
        {
            get
            {
                //77 clean up old acis
                for (int i = acs.Count - 1; i >= 0; i--)
                {
                    // Walking from the end means a removal at i never shifts an index still to be
                    // visited.
                    if (i < acs.Count)
                    {
                        if (acs[i].IsDestroyed || acs[i].IsFinishing)
                        {
                            acs.RemoveAt(i);
                            continue; //77 for safety
                        }
                    }
                }
                return acs[acs.Count - 1];
            }
            set
            {
                for (int i = acs.Count - 1; i >= 0; i--)
                {
                    if (i < acs.Count)
                    {
                        if (acs[i].IsDestroyed || acs[i].IsFinishing)
                        {
                            acs.RemoveAt(i);
                            continue; //77 for safety
                        }
                    }
                }
                // The value is appended without a duplicate check. Example: [A finishing, B] set
                // to C becomes [B, C].
                acs.Add(value);
            }
        }

        #endregion

        #region Fields

        public const string Scope = "email";
        /// <summary>
        /// RedirectUrl must match the scheme and path in ActiGoogleAuthInterceptor's intent filter.
        /// </summary>
        public const string ClientId = "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
        public const string RedirectUrl = "com.example.app:/oauth2redirect";
        /// <summary>
        /// Static, so activities stay referenced here until a later CurActi access prunes them.
        /// </summary>
        static List<Android.App.Activity> acs = new List<Android.App.Activity>();
        #endregion
    }
}
