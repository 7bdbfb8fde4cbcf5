/*
 * Checks that the first screen comes from the data folder: an empty one opens Login, and the same
 * folder with a stored credential opens Home after a restart.
 */
using System;
using System.IO;
using DroidHost;
using telrizo.FOMO.Core;
using Xunit;

namespace FOMO.Tests.Host
{
	/// <summary>JOBS 1: the app picks its first screen from what the data folder holds.</summary>
	public class StartTests
	{
		[Fact]
		public void FirstScreenIsLoginOnAnEmptyDataFolderAndHomeWithAStoredCredential()
		{
			var dir = Path.Combine(Path.GetTempPath(), "fomo-start-" + Guid.NewGuid().ToString("N"));
			var host = new Commands();

			host.Start(dir);
			var login = host.Run("screen");
			Assert.StartsWith("== LoginView ==", login);
			Assert.Contains("#txt_username", login);
			Assert.Contains("#butt_login \"Login\"", login);

			// Set between starts, so the second Start reads it.
			LocalStorage.CredentialID = "stored-credential";
			host.Start(dir);
			Assert.StartsWith("== HomeView ==", host.Run("screen"));
		}
	}
}
