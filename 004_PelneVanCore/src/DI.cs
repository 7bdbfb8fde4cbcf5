using System;
using Autofac;
using Autofac.Core;
using System.Reflection;

namespace PelneVan.Core;
public static class DI
{
    private static ILifetimeScope _rootScope = null;
    private static bool started = false;

    public static void Start()
    {
        // The flag is set before building, so later Resolve calls never rebuild; a second Start
        // returns once the root scope exists.
        started = true;
        if (_rootScope != null)
        {
            return;
        }
        var rootContainerBuilder = new ContainerBuilder();
        Assembly[] assemlies = AppDomain.CurrentDomain.GetAssemblies();
        // Every loaded type implementing IInjectable is registered under all its interfaces as one
        // shared instance; only assemblies already loaded at that moment are scanned.
        rootContainerBuilder.RegisterAssemblyTypes(assemlies)
          .Where(t => typeof(IInjectable).IsAssignableFrom(t))
          .AsImplementedInterfaces()
          .SingleInstance();

        _rootScope = rootContainerBuilder.Build();
    }
    public static void Stop()
    {
        _rootScope.Dispose();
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
