using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Central_API.DTO;
using DroidHost;
using FOMO.Tests.Host;
using telrizo.FOMO.Core;
using Xunit;

namespace FOMO.Tests.Flows
{
	/// <summary>JOBS 2-4: log in with a password or with Google, the payment gate, a paid user reaching Home.</summary>
	public class LoginFlowTests
	{
		static string NewEmail() => "u" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@fomo.example";

		/// <summary>A password account, made through the app's own register call (the app has no sign-up screen).</summary>
		static string Register(string password)
		{
			var email = NewEmail();
			// Task.Run and Result keep the helper synchronous; the password goes over as its MD5
			// hash.
			var r = Task.Run(() => CentralAPIService.login_or_register_with_email(new RegisterRequestData(ConfigRepo.ProductString, email,
				CentralAPIService.MD5Hash(password), "", email, "", "", "dev", "", ClientPlatforms.Mob_Adr, Languages.EN_Eng))).Result;
			// A fresh account is expected to come back as AddSubscription_Fail; the later password
			// login on it shows the account itself was made.
			Assert.Equal(LoginResult.AddSubscription_Fail, r.Result);
			return email;
		}

		static string Login(Commands app, string user, string password)
		{
			app.Run("type txt_username " + user);
			app.Run("type txt_password " + password);
			app.Run("tap butt_login");
			return app.Run("screen");
		}

		/// <summary>A server on loopback that answers each path with answer(path) → (status, JSON); the app's port is set to it.</summary>
		static HttpListener Serve(Func<string, (int, string)> answer)
		{
			var port = AppSession.FreePort();
			var http = new HttpListener();
			http.Prefixes.Add($"http://localhost:{port}/");
			http.Start();
			Task.Run(async () =>
			{
				while (http.IsListening)
				{
					var c = await http.GetContextAsync();
					var (status, body) = answer(c.Request.Url.AbsolutePath);
					c.Response.StatusCode = status;
					c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
					c.Response.Close();
				}
			});
			LocalStorage.Port = port;
			return http;
		}

		[Fact]
		public void PasswordLoginOfAnUnpaidUserReachesThePaymentGate()
		{
			var app = AppSession.NewApp(out var dir);
			var email = Register("secret12");

			Assert.Contains("#txt_error \"Wrong login information\"", Login(app, email, "wrong"));

			var gate = Login(app, email, "secret12");
			Assert.StartsWith("== PaymentGateView ==", gate);
			var wallet = Regex.Match(gate, "#txt_wallet \"(T\\w+)\"").Groups[1].Value;
			Assert.NotEqual("", wallet);
			Assert.Contains("#txt_amount \"Amount: 49.00USDT\"", gate);
			Assert.Contains("#img_qr image http://localhost:" + AppSession.Server.Port + "/qr/" + wallet, gate);

			// The server's promo code lowers the amount, and checking the status keeps it.
			app.Run("type txt_refcode FOMO10");
			app.Run("tap butt_apply");
			// 44.10 is 49.00 less a tenth: the promo price, which the following status check must
			// not reset.
			Assert.Contains("#txt_amount \"Amount: 44.10USDT\"", app.Run("screen"));
			app.Run("tap butt_check");
			Assert.Contains("#txt_amount \"Amount: 44.10USDT\"", app.Run("screen"));

			// A restart on the same folder returns to the gate, so the unpaid login is kept in
			// storage.
			app.Start(dir);
			Assert.StartsWith("== PaymentGateView ==", app.Run("screen"));
		}

		[Fact]
		public void GoogleSignInRegistersTheUserAndOpensThePaymentGate()
		{
			var email = NewEmail();
			var app = AppSession.AtPaymentGate(email);
			Assert.Contains("Connected with " + email, app.Run("toasts"));
			Assert.Equal(email, AppSession.Server.FindUser(email).Email);
		}

		[Fact]
		public void LeavingTheGoogleSignInPageShowsThePopup()
		{
			var app = AppSession.NewApp();
			app.Run("tap butt_google");
			app.Run("back");
			var screen = app.Run("screen");
			Assert.StartsWith("== LoginView ==", screen);
			Assert.Contains("dialog \"Authentication canceled\"", screen);
		}

		[Fact]
		public void PaidUserGetsASessionCredentialAndHome()
		{
			var email = NewEmail();
			var app = AppSession.NewApp(out var dir);
			app.Run("tap butt_google");
			app.Run("signin " + email);
			Assert.StartsWith("== PaymentGateView ==", app.Run("screen"));
			Assert.True(AppSession.Server.MarkPaid(email));
			app.Run("tap butt_check");
			Assert.StartsWith("== HomeView ==", app.Run("screen"));
			Assert.NotEmpty(LocalStorage.CredentialID);

			app.Start(dir);
			Assert.StartsWith("== HomeView ==", app.Run("screen"));
		}

		[Fact]
		public void LoginAnswersOfTheServer()
		{
			var app = AppSession.NewApp();
			Assert.Contains("#txt_error \"Wrong login information\"", Login(app, "nobody-" + Guid.NewGuid().ToString("N"), "x"));
			var incomplete = Login(app, "demo", "");
			Assert.Contains("#txt_error \"Login information is not complete <demo> <>\"", incomplete);
			Assert.EndsWith("RelativeLayout (gone)", incomplete);   // the busy overlay is down again
			// The trailing " zm" is stripped from the typed name, as the next screen dump shows.
			app.Run("type txt_username tester.one@mail.example zm");   // a tester's marker is taken off the name
			Assert.Contains("#txt_username \"tester.one@mail.example\"", app.Run("screen"));

			// A paid user: the password login goes to Home (LoginVM), and so does the Google sign-in (LoginView).
			var email = Register("secret12");
			Assert.True(AppSession.Server.MarkPaid(email));
			Assert.StartsWith("== HomeView ==", Login(app, email, "secret12"));
			app = AppSession.NewApp();
			app.Run("tap butt_google");
			app.Run("signin " + email);
			Assert.StartsWith("== HomeView ==", app.Run("screen"));
		}

		[Fact]
		public void AnErrorStatusOfTheServerIsAFailedLogin()
		{
			var app = AppSession.NewApp();
			// Every path answers 500, so both the screen login and a direct API call meet a server
			// error.
			using var http = Serve(path => (500, ""));
			Assert.Contains("#txt_error \"Login unsuccessful?\"", Login(app, "demo", "demo1234"));
			var r = Task.Run(() => CentralAPIService.login_or_register_with_email(new RegisterRequestData { Email = NewEmail() })).Result;
			Assert.Equal(LoginResult.RequestFailed, r.Result);
		}

		[Fact]
		public void PaymentConfirmedByFlagOrStateOpensHome()
		{
			// Two status bodies, one confirmed by flag and one by state 2 alone, must each open
			// Home on a restart.
			foreach (var status in new[] { "{\"IsConfirmed\":true,\"PaymentStateI\":0}", "{\"PaymentStateI\":2}" })
			{
				var app = AppSession.NewApp(out var dir);
				using var http = Serve(path => path == "/payments/current_status" ? (200, status) : path == "/users/get_session_cred" ? (200, "\"cred-1\"") : (404, ""));
				// A stored user ID with no credential makes the restart ask this listener for
				// payment status and then a session credential, which is kept.
				LocalStorage.StoredUserID = 7;
				app.Start(dir);
				Assert.StartsWith("== HomeView ==", app.Run("screen"));
				Assert.Equal("cred-1", LocalStorage.CredentialID);
			}
		}
	}
}
