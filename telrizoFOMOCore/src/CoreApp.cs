/*
 * Static hub of an MvvmCross app. PreInitialize starts the DI container, creates the SQLite schema
 * if it is absent and starts version tracking, so the database exists before Initialize and later
 * code use it. Initialize picks the first screen from values in LocalStorage. The toast, dialog,
 * notification and UI-thread helpers resolve a platform service through DI on every call. SLogOut
 * wipes the local tables and the stored session, then navigates away from CurMainVM, which
 * UserOperator also reads.
 */
using PelneVan.Core;
using PelneVan.DB;
using telrizo.FOMO.Core.DB;
using telrizo.FOMO.Core.DTO;
using telrizo.FOMO.Core.ViewModels;
using Microsoft.EntityFrameworkCore;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Xamarin.Essentials;

namespace telrizo.FOMO.Core
{
	public class CoreApp : MvxApplication
	{
        public static int REFRESH_INTERVAL_SECONDS = 120;
        public const string PUBLIC_USERNAME = "PUBLIC";
        static System.Random rsn = new System.Random();
        public const long PUBLIC_USERID = -99;
        public static string BASE_DIR { get; private set; }
		public CoreApp()
        {

        }

        public static void PreInitialize()
        {
            DI.Start();
            using (var db = new DB.DBCtx())
                try { db.Database.EnsureCreated(); } catch (Exception ex) { DoToastNoti(ex); }
            VersionTracking.Track();
        }

        static async void TestAsync()
        {

        }

        public static string StaticLogs;
        public static void StaticLogCollect(object obj)
        {
            // Each entry is put in front, so the newest comes first: collecting 5 and then null
            // gives "!!!...^^^\n!!!5^^^\n".
            StaticLogs = "!!!" + (obj?.ToString() ?? "...") + "^^^\n" + StaticLogs;
        }

        public override void Initialize()
		{
            // A non-empty credential opens Home. Otherwise a stored user ID other than 0 and -1
            // opens the payment gate, and anything else opens login. -1 is both the default of
            // StoredUserID and the value SLogOut writes.
            if (string.IsNullOrEmpty(LocalStorage.CredentialID))
            {
                if (LocalStorage.StoredUserID != 0 && LocalStorage.StoredUserID != -1)
                    RegisterAppStart<PaymentGateVM>();
                else
                    RegisterAppStart<LoginVM>();
            }
            else
                RegisterAppStart<HomeVM>();
        }

        /// <summary>
        /// -1 means not yet read. The first get asks IGetDebugLevel and keeps the answer, but a
        /// negative answer is not kept and is asked for again on the next get.
        /// </summary>
        static int _dbl = -1;
        public static int DebugLevel
        {
            get
            {
                if (_dbl >= 0)
                    return _dbl;
                _dbl = DI.Resolve<IGetDebugLevel>().Process();
                return _dbl;
            }
        }
        public static void Test()
        {
        }

        public static void DoPopupDialog(string title, string message, List<(string, Action)> buttons = null, Action cancel = null)
        {
            DI.Resolve<IPopupDialog>().Process(title, message, buttons, cancel);
        }
       
         public static void DoToastNoti(Exception ex)
        {
            // Outside debug mode the exception is dropped; in debug mode it appears both as a
            // toast and as a debug-purpose notification.
            if (!LocalStorage.Debug)
                return;
            DoToast((ex?.GetType()?.Name ?? "?") + "\n" + ex.ToString());
            LocalNotify(ex?.GetType()?.Name, ex.ToString(), purpose: LocalNotifyingPurpose.Debug);
        }

        public static void doCatch(Exception ex)
        {
            DoToastNoti(ex);
        }

        public static void DebugToast(string msg)
        {
            if (!LocalStorage.Debug)
                return;
            DI.Resolve<IToast>().Process(msg);
        }

        public static void DoToast(string msg)
        {
            DI.Resolve<IToast>().Process(msg);
        }
        public static void DoVibrate()
        {
            Vibration.Vibrate(TimeSpan.FromMilliseconds(100));
        }
        public static void DoInUIThread(Action action)
        {
            DI.Resolve<IUIThread>().Process(action);
        }

        public static void LocalNotify(string title, string msg = "", int? id = null, LocalNotifyingPurpose purpose = LocalNotifyingPurpose.Debug)
        {
            // An empty message falls back to the title, and without an id a random one is drawn,
            // so each call without an id gets its own id.
            if (string.IsNullOrEmpty(msg))
                msg = title;
            DI.Resolve<ILocalNotifying>().Show(title, msg, id ?? rsn.Next(int.MinValue, int.MaxValue), purpose);
        }

        public static void DebugNotify (string title, object msg = null)
        {
            if (!LocalStorage.Debug)
                return;
            DoToast(title + "\n" + msg);
            DI.Resolve<ILocalNotifying>().Show(title, msg?.ToString() ?? title, rsn.Next(int.MinValue, int.MaxValue), LocalNotifyingPurpose.Debug);
        }

        /// <summary>
        /// Logout wipes the five local tables, clears the cached refiner data held by the view
        /// models, their picked presets and the preset cache, resets the stored credential, user ID, username, last bot report time and mute flag, then navigates
        /// to login. The counts before and after the wipe are only shown in debug mode.
        /// </summary>
        public static void SLogOut()
        {
            // A missing CurMainVM only raises a debug notice. The wipe still runs, and NavTo on a
            // null d then throws and is passed to doCatch, so no navigation happens.
            if (CurMainVM == null)
                DebugNotify("CurMainVM == null");
            var d = CurMainVM;
            BaseDBContext_SQLite<DBCtx>.Process(db =>
            {
                DebugNotify("", $"\nFilterSetNotifications: {db.SignalNotifications.Count()}"
                    + $" _ Signals: {db.EditorSignals.Count()}"
                    + $" _ FilterSets: {db.SignalConfigs.Count()}"
                                + $" _ FrameReports: {db.FrameReports.Count()}"
                                + $" _ RefinerSets: {db.RefinerSets.Count()}");
            });
            // All five RemoveRange calls are written by the single SaveChanges below; the counting
            // passes around it only feed the debug notice.
            BaseDBContext_SQLite<DBCtx>.Process(db =>
            {
                db.SignalNotifications.RemoveRange(db.SignalNotifications);
                db.EditorSignals.RemoveRange(db.EditorSignals);
                db.SignalConfigs.RemoveRange(db.SignalConfigs);
                db.FrameReports.RemoveRange(db.FrameReports);
                db.RefinerSets.RemoveRange(db.RefinerSets);
                db.SaveChanges();
            });

            BaseDBContext_SQLite<DBCtx>.Process(db =>
            {
                DebugNotify("", $"\nFilterSetNotifications: {db.SignalNotifications.Count()}"
                    + $" _ Signals: {db.EditorSignals.Count()}"
                    + $" _ FilterSets: {db.SignalConfigs.Count()}"
                                + $" _ FrameReports: {db.FrameReports.Count()}"
                                + $" _ RefinerSets: {db.RefinerSets.Count()}");
            });
            // These static caches outlive the view models, so they are cleared here so the next
            // user does not see this user's refiner data. ResetCache makes the next GetRefinerSets
            // reload from the now empty table.
            Sub_SummaryVM.RefinerData = null;
            Sub_FrameSignalsVM.RefinerData = null;
            Sub_SummaryVM.DBRefiner = null;
            Sub_FrameSignalsVM.DBRefiner = null;
            Sub_SingleCoin_SignalsVM.Refiner = null;
            RefinerOperators.ResetCache();
            LocalStorage.CredentialID = "";
            LocalStorage.StoredUserID = -1;
            LocalStorage.StoredUsername = "";
            LocalStorage.LastestBotReportTime = default;
            LocalStorage.Mute = false;
            try
            {
                d.NavTo<LoginVM>();
            }
            catch (Exception ex)
            {
                doCatch(ex);
            }

        }

        static DateTime _lastNetworkAlert;
        public static bool HasNetwork()
        {
            var rs = DI.Resolve<IHasNetwork>().Process();
            // Alerts at most once per 15 minutes, and _lastNetworkAlert starts at the default
            // DateTime, so the first failure alerts at once. Failures at minutes 0, 10 and 16
            // alert at 0 and 16.
            if (!rs)
            {
                var n = DateTime.Now;
                if ((n - _lastNetworkAlert).TotalMinutes > 15)
                {
                    LocalNotify("No network connection", "Please check your internet");
                    _lastNetworkAlert = n;
                }
            }
            return rs;
        }

        public static _IBaseVM CurMainVM;
	}
}
