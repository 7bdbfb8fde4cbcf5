using Android.App;

using System;
using Android.OS;
using Android.Content;
using Android.Util;
using Android.Views;

using Android.Widget;

using Android.Runtime;

using Android.Content.PM;

using Xamarin.Essentials;
using Xamarin.Auth;


using Android.Graphics;


using Android.Text;

using MvvmCross.Platforms.Android.Views;
using telrizo.FOMO.Core.ViewModels;
using telrizo.FOMO.Core.DTO;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.Services;
using Central_API.DTO;
using PelneVan.DB;

namespace telrizo.FOMO.Droid.Views
{
    [Activity(Label = "Login", Theme = "@style/AppTheme.NoActionBar")]
    public class LoginView : BaseView<LoginVM>, IGoogleAuthenticationDelegate
    {
        public static GoogleAuthenticator Auth;

        LoginVM LoginVM => ViewModel;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Page_Login);

            Auth = new GoogleAuthenticator(DroidApp.ClientId, DroidApp.Scope, DroidApp.RedirectUrl, this);

            LoginVM.ImplementedOAuthLogin = () =>
            {
                var intent = Auth.GetAuthenticator().GetUI(this);
                StartActivity(intent);
            };

#if DEBUG
            var debugTxt = FindViewById<EditText>(Resource.Id.DebugTXT);

            debugTxt.AfterTextChanged += (a, d) =>
            {
                if(debugTxt.Text.Length > 0 && debugTxt.Text[debugTxt.Text.Length - 1] == ' ')
                {
                    var userID = long.Parse(debugTxt.Text.Replace(" ", ""));
                    
                    ViewModel.PassedLogin(new UserData { Email = " ", ID = userID, Username = "DebugUsername" }, "DebugCred");
                }
            };
#endif
        }

        public async void OnAuthenticationCompleted(GoogleOAuthToken token)
        {
            LoginVM.IsLoading = true;

            var email = await new GoogleServices().GetEmailAsync(token.TokenType, token.AccessToken);

            var req = new RegisterRequestData(
                ConfigRepo.ProductString,
                email,
                "",
                "",
                email,
                "",
                "",

                DI.Resolve<IGetDeviceId>().Process(),
                DI.Resolve<IGetPushNotificationID>().Process(),
                ClientPlatforms.Mob_Adr, Languages.EN_Eng

            );

            LoginVM.IsLoading = true;
            var serviceAnswer = await CentralAPIService.login_or_register_with_email(req);

            if (serviceAnswer.Result == LoginResult.Succeed)
            {
                CoreApp.DoToast($"Connected with {email}");
                LocalStorage.StoredUsername = email;
                LocalStorage.CredentialID = serviceAnswer.CredentialID;
                LocalStorage.StoredUserID = serviceAnswer.User.ID;

                ViewModel.NavTo<HomeVM>();
            }
            else if (serviceAnswer.Result == LoginResult.AddSubscription_Fail)
            {
                if (serviceAnswer.User != null && serviceAnswer.ResultString == "User has not been activated for the product")
                {
                    CoreApp.DoToast($"Connected with {email}");
                    LocalStorage.StoredUsername = email;
                    LocalStorage.StoredUserID = serviceAnswer.User.ID;

                    LoginVM.GetNav().Navigate<PaymentGateVM>();
                }
                else
                {
                    CoreApp.LocalNotify(string.IsNullOrEmpty(serviceAnswer.ResultString) ?
                    $"Error connecting with {email}" : serviceAnswer.ResultString);

                    LoginVM.GetNav().Navigate<LoginVM>();
                }
            }
            else if (serviceAnswer.Result == LoginResult.RequestFailed)
            {
                CoreApp.DoToast("Failed connecting with server");

                LoginVM.GetNav().Navigate<LoginVM>();
            }
        }

        public void OnAuthenticationCanceled()
        {
            CoreApp.DoPopupDialog("Authentication canceled", "You didn't completed the authentication process");
        }

        public void OnAuthenticationFailed(string message, Exception exception)
        {
            CoreApp.DoPopupDialog("Authentication Failed", message);
            CoreApp.doCatch(exception);
        }
    }
}
