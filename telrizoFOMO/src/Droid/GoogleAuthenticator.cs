using System;
using Android.Content;
using Xamarin.Auth;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.DTO;

namespace telrizo.FOMO.Droid
{
    /// <summary>
    /// Google sign-in through Xamarin.Auth's OAuth2Authenticator. The redirect comes back through
    /// ActiGoogleAuthInterceptor, which hands it to OnPageLoading; each outcome goes to the
    /// delegate.
    /// </summary>
    public class GoogleAuthenticator
    {
        const bool IsUsingNativeUI = true;

        OAuth2Authenticator _auth;
        IGoogleAuthenticationDelegate _authenticationDelegate;

        public GoogleAuthenticator(string clientId, string scope, string redirectUrl, IGoogleAuthenticationDelegate authenticationDelegate)
        {
            _authenticationDelegate = authenticationDelegate;

            // Google's sign-in page and token endpoint, served on the configured port.
            var host = "http://localhost:" + LocalStorage.Port;
            _auth = new OAuth2Authenticator(clientId, string.Empty, scope,
                new Uri(host + "/o/oauth2/v2/auth"),
                new Uri(redirectUrl),
                new Uri(host + "/oauth2/v4/token"),
                null, IsUsingNativeUI);

            _auth.Completed += OnAuthenticationCompleted;
            _auth.Error += OnAuthenticationFailed;
        }

        public OAuth2Authenticator GetAuthenticator()
        {
            return _auth;
        }

        public void OnPageLoading(Uri uri)
        {
            _auth.OnPageLoading(uri);
        }

        void OnAuthenticationCompleted(object sender, AuthenticatorCompletedEventArgs e)
        {
            // Not authenticated means the user left the sign-in page.
            if (e.IsAuthenticated)
            {
                var token = new GoogleOAuthToken
                {
                    TokenType = e.Account.Properties["token_type"],
                    AccessToken = e.Account.Properties["access_token"]
                };
                _authenticationDelegate.OnAuthenticationCompleted(token);
            }
            else
            {
                _authenticationDelegate.OnAuthenticationCanceled();
            }
        }

        void OnAuthenticationFailed(object sender, AuthenticatorErrorEventArgs e)
        {
            _authenticationDelegate.OnAuthenticationFailed(e.Message, e.Exception);
        }
    }
}
