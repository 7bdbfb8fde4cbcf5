// Stand-in for Mono.Android's Android.Content, Android.Content.PM, Android.Content.Res, Android.OS, Android.Net,
// Android.Util, Android.Media and Android.Runtime: contexts, intents, resources read from the app's
// Resources folder, build info, connectivity and the attributes the app's classes carry.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Runtime;

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public const string ConnectivityService = "connectivity";
		public const string NotificationService = "notification";
		public const string JobSchedulerService = "jobscheduler";
		static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

		public virtual Context ApplicationContext => Application.Context;
		/// <summary>
		/// Every context returns the shared Resources.System, which here serves the app's own
		/// values; on Android, Resources.System holds only framework resources.
		/// </summary>
		public Res.Resources Resources => Res.Resources.System;
		public Res.AssetManager Assets { get; } = new Res.AssetManager();
		public Java.IO.File FilesDir => new Java.IO.File(Directory.CreateDirectory(Path.Combine(AndroidHost.DataDir, "files")).FullName);

		public Java.Lang.Object GetSystemService(string name)
		{
			lock (services)
			{
				if (!services.TryGetValue(name, out var s))
				{
					s = name == ConnectivityService ? new Net.ConnectivityManager()
						: name == NotificationService ? new NotificationManager()
						: name == JobSchedulerService ? new Android.App.Job.JobScheduler() : (Java.Lang.Object)null;
					services[name] = s;
				}
				return s;
			}
		}

		public string GetString(int resId) => Resources.GetString(resId);

		public PM.Permission CheckSelfPermission(string permission)
			=> AndroidHost.GrantedPermissions.Contains(permission) ? PM.Permission.Granted : PM.Permission.Denied;

		public virtual void StartActivity(Intent intent) => AndroidHost.StartActivity(intent);
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
		public const string ExtraText = "android.intent.extra.TEXT";

		public Intent() { }
		public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }
		public Intent(Context context, Type type) { Component = new ComponentName(context, Java.Lang.Class.FromType(type)); }

		public string Action { get; private set; }
		public string Type { get; private set; }
		public Net.Uri Data { get; set; }
		public ComponentName Component { get; set; }
		public Dictionary<string, string> Extras { get; } = new Dictionary<string, string>();

		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
		public string GetStringExtra(string name) => Extras.TryGetValue(name, out var v) ? v : null;
		public override string ToString() => $"Intent {Action ?? Component?.Class.Type.Name} {Data} {Type} {string.Join(", ", Extras)}";
	}

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(Context context, Java.Lang.Class cls) { Class = cls; }
		public new Java.Lang.Class Class { get; }
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
	public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res
{
	/// <summary>Values from Resources/values/*.xml (see AndroidHost.ResourceValue).</summary>
	public class Resources : Java.Lang.Object
	{
		public static Resources System { get; } = new Resources();
		public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();

		public string GetString(int id) => AndroidHost.ResourceValue("string", id);

		public class NotFoundException : Exception
		{
			public NotFoundException(string message) : base(message) { }
		}
	}

	public class AssetManager : Java.Lang.Object
	{
		public AssetFileDescriptor OpenFd(string fileName)
		{
			var path = Path.Combine(AndroidHost.AssetDir, fileName);
			if (!File.Exists(path)) throw new FileNotFoundException(fileName);
			return new AssetFileDescriptor { FileDescriptor = new Java.IO.FileDescriptor { Path = path }, Length = new FileInfo(path).Length };
		}
	}

	public class AssetFileDescriptor : Java.Lang.Object
	{
		public Java.IO.FileDescriptor FileDescriptor { get; internal set; }
		/// <summary>Each asset is a file of its own here, so it starts at 0.</summary>
		public long StartOffset => 0;
		public long Length { get; internal set; }
		public void Close() { }
	}
}

namespace Android.OS
{
	public class Bundle : Java.Lang.Object { }

	public enum BuildVersionCodes { M = 23, O = 26, P = 28 }

	public static class Build
	{
		/// <summary>Apps on Android 8+ read "unknown" here; the host may set a serial.</summary>
		public static string Serial { get; set; } = "unknown";

		public static class VERSION
		{
			/// <summary>
			/// Settable here and starts at P (28) until changed; on Android it is read-only and
			/// reports the device's level.
			/// </summary>
			public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.P;
		}
	}

	public static class Environment
	{
		public static Java.IO.File ExternalStorageDirectory
			=> new Java.IO.File(Directory.CreateDirectory(Path.Combine(AndroidHost.DataDir, "sdcard")).FullName);
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string text;
		Uri(string s) { text = s; }
		public static Uri Parse(string uriString) => new Uri(uriString);
		public string Scheme => text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null;
		public override string ToString() => text;
	}

	/// <summary>Connected unless the host switches <see cref="AndroidHost.NetworkConnected"/> off.</summary>
	public class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo => AndroidHost.NetworkConnected ? new NetworkInfo() : null;
	}

	public class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnected => AndroidHost.NetworkConnected;
	}
}

namespace Android.Util
{
	public enum ComplexUnitType { Px = 0, Dip = 1 }

	public class DisplayMetrics : Java.Lang.Object
	{
		/// <summary>
		/// Fixed at 2 unless the host sets it; on Android the density comes from the device's
		/// screen.
		/// </summary>
		public float Density { get; set; } = 2f;
	}

	public static class TypedValue
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
			=> unit == ComplexUnitType.Dip ? value * metrics.Density : value;
	}
}

namespace Android.Media
{
	/// <summary>Nothing is heard; the host can read what was played.</summary>
	public class MediaPlayer : Java.Lang.Object
	{
		string source;
		public event EventHandler Prepared;
		/// <summary>Nothing plays here, so playback never completes.</summary>
		public event EventHandler Completion;
		public bool IsPlaying { get; private set; }
		public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length) { source = fd.Path; }
		public void Release() => IsPlaying = false;
		public void Prepare()
		{
			if (source == null) throw new InvalidOperationException("no data source");
			Prepared?.Invoke(this, EventArgs.Empty);
		}
		/// <summary>
		/// Sets IsPlaying even when Prepare was never called, whereas Android's MediaPlayer throws
		/// IllegalStateException when started from that state.
		/// </summary>
		public void Start() => IsPlaying = true;
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1 }

	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute { public bool AllMembers { get; set; } }

	[AttributeUsage(AttributeTargets.All)]
	public sealed class GeneratedEnumAttribute : Attribute { }

	/// <summary>The app's Resource ids are final here: nothing to update.</summary>
	public static class ResourceIdManager
	{
		public static void UpdateIdValues() { }
	}
}

// Namespaces the app imports without naming a type from them.
namespace Android.Provider { internal class Anchor { } }
namespace Android.Preferences { internal class Anchor { } }
namespace Android.Gestures { internal class Anchor { } }
namespace Android.Renderscripts { internal class Anchor { } }
namespace Android.Text.Style { internal class Anchor { } }
