// Stand-in for Xamarin.Essentials FileSystem and VersionTracking (with the app's version as AppInfo reads it),
// written from the app's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
	public static class FileSystem
	{
		static string _appData;

		/// <summary>The app's data folder: set by the host, else env FOMO_DATA_DIR, else the personal folder.</summary>
		public static string AppDataDirectory
		{
			get => _appData ?? Environment.GetEnvironmentVariable("FOMO_DATA_DIR") ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			set => _appData = value;
		}

		public static string CacheDirectory => Path.Combine(AppDataDirectory, "cache");
	}

	/// <summary>
	/// The versions and builds the app has run as, oldest first, kept in a file in the app data folder.
	/// Track (run by the first property read if nobody called it) adds this launch once per process.
	/// </summary>
	public static class VersionTracking
	{
		static readonly object locker = new object();
		static List<string> versions, builds;
		static bool firstEver, firstVersion, firstBuild;

		public static bool IsFirstLaunchEver { get { Track(); return firstEver; } }
		public static bool IsFirstLaunchForCurrentVersion { get { Track(); return firstVersion; } }
		public static bool IsFirstLaunchForCurrentBuild { get { Track(); return firstBuild; } }
		public static string CurrentVersion => AppInfo.VersionString;
		public static string CurrentBuild => AppInfo.BuildString;
		public static string PreviousVersion => Previous(Versions, CurrentVersion);
		public static string PreviousBuild => Previous(Builds, CurrentBuild);
		public static string FirstInstalledVersion => Versions.FirstOrDefault();
		public static string FirstInstalledBuild => Builds.FirstOrDefault();
		public static IEnumerable<string> VersionHistory => Versions.ToArray();
		public static IEnumerable<string> BuildHistory => Builds.ToArray();

		static List<string> Versions { get { Track(); return versions; } }
		static List<string> Builds { get { Track(); return builds; } }

		public static void Track()
		{
			lock (locker)
			{
				if (versions != null)
					return;
				var path = Path.Combine(FileSystem.AppDataDirectory, "VersionTracking.txt");
				var lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
				versions = Read(lines, 0);
				builds = Read(lines, 1);
				firstEver = versions.Count == 0 && builds.Count == 0;
				firstVersion = !versions.Contains(CurrentVersion);
				firstBuild = !builds.Contains(CurrentBuild);
				if (firstVersion) versions.Add(CurrentVersion);
				if (firstBuild) builds.Add(CurrentBuild);
				if (firstVersion || firstBuild)
				{
					Directory.CreateDirectory(FileSystem.AppDataDirectory);
					File.WriteAllLines(path, new[] { string.Join("\t", versions), string.Join("\t", builds) });
				}
			}
		}

		static List<string> Read(string[] lines, int i)
			=> lines.Length > i ? lines[i].Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries).ToList() : new List<string>();

		static string Previous(List<string> history, string current)
		{
			var i = history.IndexOf(current);
			return i > 0 ? history[i - 1] : null;
		}
	}

	/// <summary>
	/// versionName / versionCode of the app's AndroidManifest.xml beside the program (or in its Properties
	/// folder); without one, the entry assembly's version (major.minor, and its build number).
	/// </summary>
	static class AppInfo
	{
		static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
		static readonly XElement manifest = new[] { "AndroidManifest.xml", Path.Combine("Properties", "AndroidManifest.xml") }
			.Select(p => Path.Combine(AppContext.BaseDirectory, p)).Where(File.Exists).Select(p => XDocument.Load(p).Root).FirstOrDefault();
		static readonly Version assembly = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0);

		public static string VersionString => (string)manifest?.Attribute(android + "versionName") ?? assembly.ToString(2);
		public static string BuildString => (string)manifest?.Attribute(android + "versionCode") ?? assembly.Build.ToString();
	}
}
