using System;
using Autofac;
using Autofac.Core;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace PelneVan.Core;
public static class DI
{
    private static ILifetimeScope _rootScope = null;
    private static bool started = false;

    [MethodImpl(MethodImplOptions.Synchronized)]
    public static void Start()
    {
        // Start runs one caller at a time and the flag is set once the root scope is built, so
        // Resolve never sees the flag without a scope, and a failed build is tried again.
        if (_rootScope != null)
        {
            return;
        }
        var rootContainerBuilder = new ContainerBuilder();
        Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
        // Every loaded type implementing IInjectable is registered under all its interfaces as one
        // shared instance; only assemblies already loaded at that moment are scanned.
        rootContainerBuilder.RegisterAssemblyTypes(assemblies)
          .Where(t => typeof(IInjectable).IsAssignableFrom(t))
          .AsImplementedInterfaces()
          .SingleInstance();

        _rootScope = rootContainerBuilder.Build();
        started = true;
    }
    public static void Stop()
    {
        _rootScope?.Dispose();
        _rootScope = null;
        started = false;
    }
    /// <summary>
    /// Starts the container lazily on first use, so callers need not call Start.
    /// </summary>
    public static T Resolve<T>()
    {
        if (!started)
            Start();
        if (_rootScope == null)
            throw new Exception("Bootstrapper hasn't been started!");
        return _rootScope.Resolve<T>();
    }
    public static T Resolve<T>(Parameter[] parameters)
    {
        if (!started)
            Start();
        if (_rootScope == null)
            throw new Exception("Bootstrapper hasn't been started!");
        return _rootScope.Resolve<T>(parameters);
    }
}
