/*
 * Drives the login screen. It holds the username, password, version and error text that the view
 * binds to, and turns the login command into a request to the central API. DoLogin builds that
 * request from the inputs plus the device and push IDs, and maps each failed result to a message
 * in CurError. On success it hands off to PassedLogin, which stores the session in LocalStorage,
 * opens HomeVM and starts the reference-data fetches. An AddSubscription_Fail result that carries
 * a user goes to PaymentGateVM instead, and Google login is delegated to a callback the view
 * supplies.
 */
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using telrizo.FOMO.Core.DB;
using MvvmCross.Commands;
using Central_API.DTO;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace telrizo.FOMO.Core.ViewModels
{
    public class LoginVM : _BaseViewVM
    {
        /// <summary>
        /// Points at the most recently constructed instance; each new LoginVM overwrites it and
        /// nothing here clears it.
        /// </summary>
        public static LoginVM Singleton;

        public LoginVM(IMvxNavigationService navigationService) : base(navigationService)
        {
            Singleton = this;
            IsLoading = false;
        }

        public override void Prepare()
        {
            base.Prepare();

            // Read through Xamarin.Essentials VersionTracking, so the screen shows the installed
            // app version.
            this.Version = VersionTracking.CurrentVersion;
        }

        public override void ViewAppeared()
        {
        }

        string _v = null;
        public string Version
        {
            get { return _v; }
            set { SetProperty(ref _v, value); }
        }

        string _p = null;
        public string Password
        {
            get { return _p; }
            set { SetProperty(ref _p, value); }
        }

        string _e = null;
        public string CurError
        {
            get { return _e; }
            set { SetProperty(ref _e, value); }
        }

        /// <summary>
        /// Seeded from LocalStorage when the view model is constructed, so the field starts with
        /// the last stored username.
        /// </summary>
        string _u = LocalStorage.StoredUsername;
        public string Username
        {
            get { return _u; }
            set {
                SetProperty(ref _u, value);
                // Runs after SetProperty, so the check sees the value just stored.
                setusername(value);
            }
        }
        /// <summary>
        /// When the value is one of three fixed usernames ending in " zm", this fills Password and
        /// sets Username again with the suffix removed. That nested set re-enters this method, but
        /// the stripped value matches no case, so the recursion stops after one level.
        /// </summary>
        void setusername(string value)
        {
            if (value == "tester.one@mail.example zm")
            {
                this.Password = "PASSWORD_PLACEHOLDER_1";
                this.Username = this.Username.Replace(" zm", "");
            }
            else if (value == "tester.two@mail.example zm")
            {
                this.Password = "PASSWORD_PLACEHOLDER_2";
                this.Username = this.Username.Replace(" zm", "");
            }
            else if (value == "tester.three@mail.example zm")
            {
                this.Password = "PASSWORD_PLACEHOLDER_2";
                this.Username = this.Username.Replace(" zm", "");
            }
        }

        string _dbi = null;
        public string DebugId
        {
            get { return _dbi; }
            set
            {
                SetProperty(ref _dbi, value);
                enterdebug(value);
            }
        }
        void enterdebug(string value)
        {
        }

        public System.Action ImplementedOAuthLogin;
        public virtual IMvxCommand LoginGoogleCommand
        {
            get
            {
                // Each read of the property builds a new command object.
                return new MvxCommand(
                    () =>
                    {
                        // Clears the stored username before handing over to the view's OAuth flow;
                        // if the view has not set ImplementedOAuthLogin, nothing further happens.
                        LocalStorage.StoredUsername = "";
                        ImplementedOAuthLogin?.Invoke();
                    }
                );
            }
        }
        public virtual IMvxCommand LoginCommand
        {
            get
            {
                return new MvxCommand(
                    () =>
                    {
                        // Reads the bound Username and Password when the command runs, not when it
                        // was created.
                        DoLogin(Username, Password);
                    }
                );
            }
        }
        /// <summary>
        /// async void, so an exception thrown after the first await is not observed by the command.
        /// IsLoading is reset at the end of the method, or where incomplete input returns early.
        /// </summary>
        private async void DoLogin(string username, string password)
        {
            this.CurError = "logging in...";
            // The short delay yields once before the synchronous API call below, giving bindings a
            // chance to show the loading state.
            this.IsLoading = true; await Task.Delay(10);

            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                // Both values are echoed between angle brackets, so an empty field shows as "<>".
                CurError = $"Login information is not complete <{username}> <{password}>"; this.IsLoading = false; return;
            }
            this.IsLoading = true;
            var lr = new LoginRequestData(ConfigRepo.ProductString, username, password
                , DI.Resolve<IGetDeviceId>().Process(), DI.Resolve<IGetPushNotificationID>().Process()
                , Central_API.DTO.ClientPlatforms.Mob_Adr, Central_API.DTO.Languages.EN_Eng);
            // Called synchronously; a null response is treated as a connection failure.
            var r = CentralAPIService.Login(lr);
            if (r == null)
                this.CurError = "Login unsuccessful or cannot connect";
            else
            {
                // Even a Succeed result needs both a credential ID and a user before the login is
                // accepted, and each missing piece gets its own message.
                if (r.Result != LoginResult.Succeed)
                {
                    switch (r.Result)
                    {
                        // This is the enum's zero value; the generic message gives way to the
                        // server's ResultString when one is present.
                        case default(LoginResult): CurError = "Login unsuccessful?"; if (!string.IsNullOrEmpty(r.ResultString)) { CurError = r.ResultString; } break;
                        case LoginResult.UsernameError: CurError = "Wrong login information"; break;
                        case LoginResult.PasswordError: CurError = "Wrong login information"; break;
                        case LoginResult.AllocationError: CurError = "Couldn't create login session"; break;
                        case LoginResult.CreateUserFailed: CurError = "Wrong login information?"; break;
                        case LoginResult.EmailAlreadyExist: CurError = "Wrong login information..."; break;
                        case LoginResult.RequestFailed: CurError = "Cannot connect"; break;
                        // Without a user the guard fails and the result falls to default. Username
                        // and ID are stored but no CredentialID, then navigation goes to the
                        // payment screen. Any result not listed leaves CurError at "logging
                        // in...".
                        case LoginResult.AddSubscription_Fail when r.User != null:
                            LocalStorage.StoredUsername = r.User.Username; LocalStorage.StoredUserID = r.User.ID;
                            this.GetNav().Navigate<PaymentGateVM>(); break;
                        default: break;
                    }
                }
                else if (string.IsNullOrEmpty(r.CredentialID))
                    CurError = "Cannot allocate login";
                else if (r.User == null)
                    CurError = "Couldn't find user";
                else
                    PassedLogin(r.User, r.CredentialID);
            }
            // Every path that reaches the end, failures included, waits half a second before
            // IsLoading is cleared.
            await Task.Delay(500);
            this.IsLoading = false;
        }

        /// <summary>
        /// Stores the username, credential and user ID before navigating, then starts five data
        /// fetches whose return values are discarded here.
        /// </summary>
        public void PassedLogin(UserData userD, string credID)
        {
            LocalStorage.StoredUsername = userD.Username;
            LocalStorage.CredentialID = credID;
            LocalStorage.StoredUserID = userD.ID;

            this.GetNav().Navigate<HomeVM>();
            DalsaVikDataServices.GetBases();
            DalsaVikDataServices.GetExchs();
            DalsaVikDataServices.GetExchShorts();
            DalsaVikDataServices.GetMarks();

            BackEndServices.GetFrames();

        }
    }
}
