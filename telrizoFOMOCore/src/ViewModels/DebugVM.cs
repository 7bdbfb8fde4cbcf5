/*
 * Gathers diagnostic values for a debug screen and flattens each group into a newline-separated
 * string property: the stored user identity, the files in the data directory's "Cacher" folder,
 * app version-tracking values, device info and row counts of four SQLite tables. Most backing
 * fields are read from LocalStorage or from resolved services when the instance is created, and
 * the constructor then fills in the rest. Port and the debug flag write back to LocalStorage,
 * while the other setters only raise change notifications. Test opens the single-choice picker
 * with four fixed items and awaits its result.
 */
namespace telrizo.FOMO.Core.ViewModels
{
    using Autofac;
    using telrizo.FOMO.Core.DB;
    using PelneVan.Core;
    using PelneVan.DB;
    using MsgPack.Serialization;
    using MvvmCross.Commands;
    using MvvmCross.Navigation;
    using MvvmCross.ViewModels;
    using Newtonsoft.Json;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    
    public class DebugVM : _BaseViewVM
    {
        /// <summary>
        /// Setting Port stores the value in LocalStorage and the backing field in one assignment
        /// chain, then raises the change notification.
        /// </summary>
        public int Port
        {
            get => _port;
            set
            {
                LocalStorage.Port = _port = value;
                RaisePropertyChanged(() => Port);
            }
        }
        /// <summary>
        /// The field starts as the stored username, but the constructor replaces it with a
        /// three-line block of user ID, username and credential ID.
        /// </summary>
        public string User
        {
            get => _user;
            set
            {
                _user = value;
                RaisePropertyChanged(() => User);
            }
        }
        /// <summary>
        /// Field initializers run before the constructor body, so LocalStorage is read once per
        /// instance and later changes to storage are not seen here.
        /// </summary>
        private int _port = LocalStorage.Port;
        private string _user = LocalStorage.StoredUsername;

        public string LocalDirFiles
        {
            get => _ldf;
            set
            {
                _ldf = value;
                RaisePropertyChanged(() => LocalDirFiles);
            }
        }
        private string _ldf;

        public DateTime LastestBotReportTime
        {
            get => _lastP;
            set
            {
                _lastP = value;
                RaisePropertyChanged(() => LastestBotReportTime);
            }
        }
        private DateTime _lastP = LocalStorage.LastestBotReportTime;

        public string UniqueId
        {
            get => _uid;
            set
            {
                _uid = value;
                RaisePropertyChanged(() => UniqueId);
            }
        }
        /// <summary>
        /// Resolved through DI, and Process runs each time a new DebugVM is created.
        /// </summary>
        private string _uid = DI.Resolve<IGetDeviceId>().Process();

        public string PushID
        {
            get => _pid;
            set
            {
                _pid = value;
                RaisePropertyChanged(() => PushID);
            }
        }
        private string _pid = DI.Resolve<IGetPushNotificationID>().Process();

        public string AppVals
        {
            get => _app;
            set
            {
                _app = value;
                RaisePropertyChanged(() => AppVals);
            }
        }
        private string _app ;

        public string Device
        {
            get => _sys;
            set
            {
                _sys = value;
                RaisePropertyChanged(() => Device);
            }
        }
        private string _sys;

        public string StaticLogs
        {
            get => _staticLogs;
            set
            {
                _staticLogs = value;
                RaisePropertyChanged(() => StaticLogs);
            }
        }
        /// <summary>
        /// Copy of CoreApp.StaticLogs taken at construction; it is not refreshed afterwards.
        /// </summary>
        private string _staticLogs = CoreApp.StaticLogs;
        

        public bool Debug
        {
            get => _debug;
            set
            {
                _debug = value;
                RaisePropertyChanged(() => Debug);
            }
        }
        private bool _debug = LocalStorage.Debug;

        /// <summary>
        /// Sets the bound property first and then copies it to LocalStorage, because the Debug
        /// setter itself does not persist anything. A binding that writes Debug directly leaves
        /// storage unchanged.
        /// </summary>
        public void ToggleDebug(bool isChecked)
        {
            Debug = isChecked;
            LocalStorage.Debug = Debug;
        }


        public DebugVM(IMvxNavigationService navigationService) : base(navigationService)
        {
            IsLoading = false;

            // UIDto is a reused buffer, and each block below resets it to "" before building its
            // own text. Null stored values concatenate as empty text and leave a blank line.
            string UIDto = "";
            UIDto += LocalStorage.StoredUserID + "\n";
            UIDto += LocalStorage.StoredUsername + "\n";
            UIDto += LocalStorage.CredentialID + "\n";
            User = UIDto;

            // Setup FilesystemInfo
            {
                UIDto = "";
                // Directory.GetFiles throws if the "Cacher" folder under the data directory does
                // not exist, and that exception leaves the constructor. Each full path is wrapped
                // in angle brackets on its own line.
                foreach (var file in System.IO.Directory.GetFiles(Path.Combine(DI.Resolve<IGetDataDir>().Work(), "Cacher")))
                {
                    UIDto += $"<{file}>\n";
                }
                LocalDirFiles = UIDto;
            }

            // Setup Version Tracking Info
            {
                UIDto = "";
                // Lines are tagged with letters instead of names, and the letters follow the order
                // of the VersionTracking properties listed here.
                UIDto += "A: " + Xamarin.Essentials.VersionTracking.IsFirstLaunchEver + "\n";
                UIDto += "B: " + Xamarin.Essentials.VersionTracking.IsFirstLaunchForCurrentVersion + "\n";
                UIDto += "C: " + Xamarin.Essentials.VersionTracking.IsFirstLaunchForCurrentBuild + "\n";
                UIDto += "D: " + Xamarin.Essentials.VersionTracking.CurrentVersion + "\n";
                UIDto += "E: " + Xamarin.Essentials.VersionTracking.CurrentBuild + "\n";
                UIDto += "F: " + Xamarin.Essentials.VersionTracking.PreviousVersion + "\n";
                UIDto += "G: " + Xamarin.Essentials.VersionTracking.PreviousBuild + "\n";
                UIDto += "H: " + Xamarin.Essentials.VersionTracking.FirstInstalledVersion + "\n";
                UIDto += "I: " + Xamarin.Essentials.VersionTracking.FirstInstalledBuild + "\n";
                // Version and build histories are joined with "; " so each fits on one line.
                UIDto += "J: " + string.Join("; ", Xamarin.Essentials.VersionTracking.VersionHistory) + "\n";
                UIDto += "K: " + string.Join("; ", Xamarin.Essentials.VersionTracking.BuildHistory) + "\n";
                AppVals = UIDto;
            }

            // Setup Device Versioning Info
            {
                UIDto = "";
                UIDto += "A: " + Xamarin.Essentials.DeviceInfo.Model + "\n";
                UIDto += "B: " + Xamarin.Essentials.DeviceInfo.Manufacturer + "\n";
                UIDto += "C: " + Xamarin.Essentials.DeviceInfo.Name + "\n";
                UIDto += "D: " + Xamarin.Essentials.DeviceInfo.VersionString + "\n";
                UIDto += "E: " + Xamarin.Essentials.DeviceInfo.Platform + "\n";
                UIDto += "F: " + Xamarin.Essentials.DeviceInfo.Idiom + "\n";
                UIDto += "G: " + Xamarin.Essentials.DeviceInfo.DeviceType + "\n";
                UIDto += "H: " + Xamarin.Essentials.FileSystem.CacheDirectory + "\n";
                UIDto += "I: " + Xamarin.Essentials.FileSystem.AppDataDirectory + "\n";

                // SQL info
                UIDto += BaseDBContext_SQLite<DBCtx>.Process((db) =>
                    string.Format("count: {0} _ {1} _ {2} _ {3} \n",
                    db.SignalNotifications.Count(),
                    db.EditorSignals.Count(),
                    db.SignalConfigs.Count(),
                    db.FrameReports.Count()
                    ));

                Device = UIDto;
            }
        }

        /// <summary>
        /// Because the method is async void, a caller cannot await it or catch its exceptions, and
        /// the navigation result stays local.
        /// </summary>
        public async void Test()
        {
            var param = new UIModels.RefinerItemData[] { 
                new UIModels.RefinerItemData("danky"), new UIModels.RefinerItemData("kang"),
                new UIModels.RefinerItemData("lmao"), new UIModels.RefinerItemData("ayy") };

            var TText = await
                this.GetNav().Navigate<Editor_ChoiceSingleVM, UIModels.RefinerItemData[], UIModels.RefinerItemData>(param);
        }
     
    }
}
