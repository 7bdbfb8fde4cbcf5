using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DroidHost;
using telrizo.FOMO.Core;
using Xunit;

namespace FOMO.Tests.Host
{
	/// <summary>
	/// The server stand-in, started once for the test process, and the app started as a user would start it
	/// through DroidHost's command class, on a fresh data folder whose stored port is the stand-in's.
	/// </summary>
	public static class AppSession
	{
		static FomoServer.Server server;
		public static FomoServer.Server Server => server ??= FomoServer.Server.Start(0);

		/// <summary>A new app on an empty data folder: the Login screen, pointed at the server stand-in.</summary>
		public static Commands NewApp(out string dataDir)
		{
			dataDir = Path.Combine(Path.GetTempPath(), "fomo-" + Guid.NewGuid().ToString("N"));
			var app = new Commands();
			app.Start(dataDir);
			LocalStorage.Port = Server.Port;
			app.Start(dataDir);
			return app;
		}

		public static Commands NewApp() => NewApp(out _);

		/// <summary>A loopback port where nothing listens.</summary>
		public static int FreePort()
		{
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			var port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			return port;
		}

		/// <summary>Points the app at a port where nothing listens, as when the server can't be reached.</summary>
		public static void Unreachable() => LocalStorage.Port = FreePort();

		/// <summary>Signs a new user in with Google, on a new app or on the login screen of <paramref name="app"/>; they reach the payment gate unpaid.</summary>
		public static Commands AtPaymentGate(string email, Commands app = null)
		{
			app ??= NewApp();
			app.Run("tap butt_google");
			app.Run("signin " + email);
			Assert.StartsWith("== PaymentGateView ==", app.Run("screen"));
			return app;
		}

		/// <summary>Behind the payment gate: the test's own call marks the new user paid, and checking the status opens Home.</summary>
		public static Commands AtHome(string email, Commands app = null)
		{
			app = AtPaymentGate(email, app);
			Assert.True(Server.MarkPaid(email));
			app.Run("tap butt_check");
			Assert.StartsWith("== HomeView ==", app.Run("screen"));
			return app;
		}
	}
}
