/*
 * Receives the OAuth redirect that a browser sends to the app's custom scheme and passes it on to
 * the sign-in code. When the activity is created, it turns the intent's data into a System.Uri and
 * hands it to the static Auth object on LoginView. WaitForEmail polls local storage until a
 * username appears. It then sends a completion record to CentralAPIService. Finally, on the UI
 * thread, it navigates to HomeAltVM and closes this activity.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Preferences;
using Android.Support.V7.Widget;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.ViewModels;
using PelneVan.Core;
using telrizo.FOMO.Droid.Views;
using MvvmCross.ViewModels;
using Object = Java.Lang.Object;
using DI = telrizo.FOMO.Core.DI;

namespace telrizo.FOMO.Droid
{
    /// <summary>
    /// The filter starts this activity for VIEW intents with scheme com.example.app and path
    /// /oauth2redirect, which matches DroidApp.RedirectUrl; if either one changes, the browser
    /// redirect no longer reaches the app.
    /// </summary>
    [Activity(Label = "GoogleAuthInterceptor")]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
        DataSchemes = new[] { "com.example.app" },
        DataPaths = new[] { "/oauth2redirect" })]
    public class ActiGoogleAuthInterceptor : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Convert Android.Net.Url to Uri 
            var uri = new Uri(Intent.Data.ToString());

            // Load redirectUrl page
            Droid.Views.LoginView.Auth.OnPageLoading(uri);


        }

        private async void WaitForEmail()
        {
            // Polls every 50 ms with no timeout, so the method stays suspended for as long as
            // StoredUsername is null or empty.
            while(string.IsNullOrEmpty(LocalStorage.StoredUsername))
                await System.Threading.Tasks.Task.Delay(50);
            // The stored username fills both of the first two fields; the last argument is a fixed
            // label for this entry point.
            CentralAPIService.CompleteUser
            (
                new Central_API.DTO.UserCompletionData
                (
                    LocalStorage.StoredUsername
                    , LocalStorage.StoredUsername
                    , LocalStorage.CredentialID
                    , DI.Resolve<IGetDeviceId>().Process()
                    , DI.Resolve<IGetPushNotificationID>().Process()
                    , ConfigRepo.ProductString
                    , $"Acti.Google.Auth.Interceptor"
                )
            );

            CoreApp.DoInUIThread(() =>
            {
                // Navigation happens only when a username is still stored, but Finish runs in
                // either case, so this activity always closes.
                if (!string.IsNullOrEmpty(LocalStorage.StoredUsername))
                {
                    LoginVM.Singleton.NavigationService.Navigate<HomeAltVM>();
                }

                Finish();
            });
        }
    }
}
