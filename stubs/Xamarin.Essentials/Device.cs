// Stand-in for Xamarin.Essentials DeviceInfo, Vibration and Platform, written from the app's calls:
// the device is the machine the program runs on.
using System;
using System.IO;

namespace Xamarin.Essentials
{
	public enum DeviceType { Unknown, Physical, Virtual }

	public static class DeviceInfo
	{
		public static string Model => Dmi("product_name");
		public static string Manufacturer => Dmi("sys_vendor");
		public static string Name => Environment.MachineName;
		public static string VersionString => Environment.OSVersion.Version.ToString();
		public static string Platform => Environment.OSVersion.Platform.ToString();
		/// <summary>A machine with no touch screen, phone or tablet form.</summary>
		public static string Idiom => "Desktop";
		/// <summary>Virtual when the processor reports a hypervisor.</summary>
		public static DeviceType DeviceType => !File.Exists("/proc/cpuinfo") ? DeviceType.Unknown
			: File.ReadAllText("/proc/cpuinfo").Contains(" hypervisor") ? DeviceType.Virtual : DeviceType.Physical;

		static string Dmi(string name)
		{
			var p = Path.Combine("/sys/class/dmi/id", name);
			return File.Exists(p) ? File.ReadAllText(p).Trim() : "Unknown";
		}
	}

	/// <summary>This machine has no vibrator, so a vibration request does nothing.</summary>
	public static class Vibration
	{
		public static void Vibrate(TimeSpan duration)
		{
		}
	}

	public static class Platform
	{
		/// <summary>
		/// Essentials answers its own pending permission requests here; the app makes none through
		/// Essentials, so no request waits for it. Takes the platform's grant values of any type.
		/// </summary>
		public static void OnRequestPermissionsResult<TPermission>(int requestCode, string[] permissions, TPermission[] grantResults)
		{
		}
	}
}
