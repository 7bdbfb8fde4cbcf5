// Stand-in for MvvmCross core: the static Mvx entry point and its IoC registry (MvvmCross.Mvx,
// MvvmCross.IoC.MvxIoCProvider / MvxPropertyInjector), written from the app's calls.
using System;
using System.Collections.Concurrent;
using System.Linq;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace MvvmCross
{
	/// <summary>Process-wide registry; the view model loader and navigation service are there from the start.</summary>
	public static class Mvx
	{
		public static MvxIoCProvider IoCProvider { get; } = new MvxIoCProvider();

		static Mvx()
		{
			var loader = new MvxViewModelLoader();
			IoCProvider.RegisterSingleton<IMvxViewModelLoader>(loader);
			IoCProvider.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(null, loader));
		}

		public static T Resolve<T>() where T : class => IoCProvider.Resolve<T>();
	}
}

namespace MvvmCross.IoC
{
	/// <summary>A tiny type registry: singletons, types built per resolve, and constructor injection.</summary>
	public class MvxIoCProvider
	{
		readonly ConcurrentDictionary<Type, Func<object>> _map = new ConcurrentDictionary<Type, Func<object>>();

		public void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
			=> _map[typeof(TInterface)] = () => instance;

		public void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface
			=> _map[typeof(TInterface)] = () => IoCConstruct(typeof(TType));

		public bool CanResolve(Type type) => _map.ContainsKey(type);

		public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

		public object Resolve(Type type)
		{
			if (_map.TryGetValue(type, out var make))
				return make();
			throw new InvalidOperationException("Nothing is registered for " + type.FullName);
		}

		/// <summary>Builds the type with the public constructor taking the most parameters that can all be resolved.</summary>
		public object IoCConstruct(Type type)
		{
			var ctor = type.GetConstructors()
				.OrderByDescending(c => c.GetParameters().Length)
				.FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
			if (ctor == null)
				throw new InvalidOperationException("No constructor of " + type.FullName + " can be served");
			return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
		}
	}

	/// <summary>Named only by the app's linker hints (constructed, never used): properties are not injected here.</summary>
	public class MvxPropertyInjector
	{
	}
}
