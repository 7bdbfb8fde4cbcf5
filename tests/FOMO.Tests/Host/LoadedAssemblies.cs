using System.Runtime.CompilerServices;

namespace FOMO.Tests.Host
{
	/// <summary>
	/// In the app's process its assemblies are loaded before DI starts, and DI registers the IInjectable types of the
	/// assemblies loaded at that moment; a test process loads them on first use, so they are loaded before any test runs.
	/// </summary>
	static class LoadedAssemblies
	{
		[ModuleInitializer]
		internal static void Load()
		{
			foreach (var t in new[] { typeof(telrizo.FOMO.Droid.DroidApp), typeof(telrizo.FOMO.Core.CoreApp), typeof(PelneVan.Core.JSONSerializer) })
				t.Assembly.GetTypes();
		}
	}
}
