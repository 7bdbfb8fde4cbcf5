/*
 * Builds one Autofac container from the loaded assemblies, registering each concrete type that
 * implements IInjectable under all its interfaces as one shared instance. Resolve starts the
 * container on first use, so callers need not call Start first. Stop disposes the container and
 * lets the next Resolve rebuild it.
 */
using System;
using Autofac;
using Autofac.Core;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Linq;
using PelneVan.Core;

namespace telrizo.FOMO.Core
{
    public static class DI
    {

        static ILifetimeScope _rootScope;
        static bool started = false;
        /// <summary>
        /// Runs once, one caller at a time: later calls return early. The flag is set once the
        /// container is built. Only assemblies already loaded at this point are scanned.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Start()
        {
            if (_rootScope != null)
                return;

            var builder = new ContainerBuilder();
            var assems = AppDomain.CurrentDomain.GetAssemblies();

            // If two types implement the same interface, Autofac resolves the one registered last.
            builder
                .RegisterAssemblyTypes(assems)
                .Where(t => typeof(IInjectable).IsAssignableFrom(t))
                .AsImplementedInterfaces()
                .SingleInstance();

            _rootScope = builder.Build();
            started = true;
        }
        public static void Stop()
        {

            _rootScope?.Dispose();
            _rootScope = null;
            started = false;
        }
        public static bool ActuallyStarted => _rootScope != null;

        public static T Resolve<T>()
        {
            // After Stop, started is false, and this call rebuilds the container.
            if (!started)
                Start();
            if (_rootScope == null)
                throw new Exception("Bootstrapper hasn't been started!");
            // Autofac throws here when T has no registration.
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
}
