// Stand-in for the outside Android libraries the app uses: Firebase (instance id token, messaging service),
// Glide (puts an image URL into an ImageView), Xamarin.Auth (OAuth2 authorization-code flow through the
// browser and a redirect back into the app) and ModernHttpClient (the platform HTTP handler).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace Firebase.Iid
{
	public class FirebaseInstanceId : Java.Lang.Object
	{
		public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
		/// <summary>Null until the host started the app (AndroidHost.Start hands it out).</summary>
		public string Token => AndroidHost.PushToken;
	}

	public class FirebaseInstanceIdService : Service
	{
		public virtual void OnTokenRefresh() { }
	}
}

namespace Firebase.Messaging
{
	public class FirebaseMessagingService : Service
	{
		public virtual void OnMessageReceived(RemoteMessage message) { }
	}

	public class RemoteMessage : Java.Lang.Object
	{
		public RemoteMessage(IDictionary<string, string> data, string messageType) { Data = data; MessageType = messageType; }
		public IDictionary<string, string> Data { get; }
		public string MessageType { get; }
	}
}

namespace Com.Bumptech.Glide
{
	public static class Glide
	{
		/// <summary>
		/// The context is ignored and each call makes a new RequestManager, so nothing is tied to
		/// the context's lifecycle as it is in Glide.
		/// </summary>
		public static RequestManager With(Context context) => new RequestManager();
	}

	public class RequestManager : Java.Lang.Object
	{
		public RequestBuilder Load(string url) => new RequestBuilder(url);
	}

	public class RequestBuilder : Java.Lang.Object
	{
		readonly string url;
		Request.RequestOptions options;
		internal RequestBuilder(string url) { this.url = url; }
		public RequestBuilder Apply(Request.RequestOptions requestOptions) { options = requestOptions; return this; }

		/// <summary>The view holds the URL; nothing is downloaded or drawn.</summary>
		public void Into(ImageView view)
		{
			if (options?.CenterCrop == true) view.SetScaleType(ImageView.ScaleType.CenterCrop);
			view.ImageUrl = url;
		}
	}
}

namespace Com.Bumptech.Glide.Request
{
	public class RequestOptions : Java.Lang.Object
	{
		internal bool CenterCrop;
		public static RequestOptions CenterCropTransform() => new RequestOptions { CenterCrop = true };
	}
}

namespace Xamarin.Auth
{
	public delegate Task<string> GetUsernameAsyncFunc(IDictionary<string, string> accountProperties);

	public class Account
	{
		public Account(string username, IDictionary<string, string> properties) { Username = username; Properties = new Dictionary<string, string>(properties); }
		public string Username { get; }
		public Dictionary<string, string> Properties { get; }
	}

	public class AuthenticatorCompletedEventArgs : EventArgs
	{
		public AuthenticatorCompletedEventArgs(Account account) { Account = account; }
		public Account Account { get; }
		public bool IsAuthenticated => Account != null;
	}

	public class AuthenticatorErrorEventArgs : EventArgs
	{
		public AuthenticatorErrorEventArgs(string message, Exception exception = null) { Message = message; Exception = exception; }
		public string Message { get; }
		public Exception Exception { get; }
	}

	/// <summary>
	/// Authorization-code flow: GetUI gives an intent opening the authorize page in the browser; the app hands the
	/// redirect it receives to OnPageLoading, which trades the code for the token at the token URL.
	/// </summary>
	public class OAuth2Authenticator
	{
		static readonly HttpClient http = new HttpClient();
		readonly string clientId, clientSecret, scope;
		readonly Uri authorizeUrl, redirectUrl, accessTokenUrl;
		readonly string state = Guid.NewGuid().ToString("N");

		/// <summary>
		/// The getUsernameAsync and isUsingNativeUI arguments are ignored in this stub. The
		/// account's username is always empty and the sign-in page always opens through a plain
		/// ACTION_VIEW intent, whereas Xamarin.Auth calls getUsernameAsync to fill in the username.
		/// </summary>
		public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl, Uri accessTokenUrl, GetUsernameAsyncFunc getUsernameAsync = null, bool isUsingNativeUI = false)
		{
			this.clientId = clientId;
			this.clientSecret = clientSecret;
			this.scope = scope;
			this.authorizeUrl = authorizeUrl;
			this.redirectUrl = redirectUrl;
			this.accessTokenUrl = accessTokenUrl;
		}

		public event EventHandler<AuthenticatorCompletedEventArgs> Completed;
		public event EventHandler<AuthenticatorErrorEventArgs> Error;

		/// <summary>The flow whose sign-in page is open (GetUI) until its redirect arrives; leaving the page cancels it.</summary>
		internal static OAuth2Authenticator Open;

		/// <summary>The user left the sign-in page: Completed without an account.</summary>
		internal void OnCancelled() => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(null));

		public Intent GetUI(Context context)
		{
			var url = authorizeUrl + (authorizeUrl.Query.Length > 0 ? "&" : "?")
				+ "client_id=" + Uri.EscapeDataString(clientId)
				+ "&redirect_uri=" + Uri.EscapeDataString(redirectUrl.OriginalString)
				+ "&response_type=code"
				+ "&scope=" + Uri.EscapeDataString(scope ?? "")
				+ "&state=" + state;
			Open = this;
			return new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
		}

		public virtual async void OnPageLoading(Uri url)
		{
			if (!url.OriginalString.StartsWith(redirectUrl.OriginalString)) return;
			if (Open == this) Open = null;
			var query = (url.Query.TrimStart('?') + "&" + url.Fragment.TrimStart('#')).Split('&', StringSplitOptions.RemoveEmptyEntries)
				.Select(p => p.Split('=', 2)).GroupBy(p => Uri.UnescapeDataString(p[0]))
				.ToDictionary(g => g.Key, g => Uri.UnescapeDataString(g.First().ElementAtOrDefault(1) ?? ""));
			try
			{
				if (query.TryGetValue("error", out var error))
					throw new AuthException(query.TryGetValue("error_description", out var d) ? d : error);
				if (query.TryGetValue("state", out var s) && s != state)
					throw new AuthException("Invalid state from server. Possible forgery!");
				if (query.TryGetValue("code", out var code))
					query = await RequestAccessTokenAsync(code);
				if (!query.ContainsKey("access_token"))
					throw new AuthException("Expected access_token in access token response, but did not receive one.");
				Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(new Account("", query)));
			}
			catch (Exception ex)
			{
				Error?.Invoke(this, new AuthenticatorErrorEventArgs(ex.Message, ex));
			}
		}

		async Task<Dictionary<string, string>> RequestAccessTokenAsync(string code)
		{
			var form = new Dictionary<string, string>
			{
				["grant_type"] = "authorization_code", ["code"] = code,
				["redirect_uri"] = redirectUrl.OriginalString, ["client_id"] = clientId,
			};
			if (!string.IsNullOrEmpty(clientSecret)) form["client_secret"] = clientSecret;
			using (var r = await http.PostAsync(accessTokenUrl, new FormUrlEncodedContent(form)))
			{
				var body = await r.Content.ReadAsStringAsync();
				return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(body)
					.ToDictionary(p => p.Key, p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.ToString());
			}
		}

		class AuthException : Exception { public AuthException(string m) : base(m) { } }
	}
}

namespace ModernHttpClient
{
	/// <summary>
	/// Adds nothing to HttpClientHandler, so requests go through the .NET stack rather than the
	/// native Android HTTP client that ModernHttpClient's handler wraps.
	/// </summary>
	public class NativeMessageHandler : HttpClientHandler { }
}
