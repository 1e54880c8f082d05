/*
 * Registers the library's components in a Windsor container. The routing area services, the room
 * finder and its typed factory are registered by hand first, and the two lists keep them out of
 * the later namespace scans. A scan of the executing assembly then registers the other classes
 * whose namespace contains "SyveRia.Services" under their default interfaces, with
 * StopWatchInterceptor attached when tracing is on. Classes based on the performance counter
 * service are registered as singletons, and classes in the Models namespaces as transient. The
 * typed factory only works if TypedFactoryFacility is on the container before Install runs.
 */
using Castle.Core;
using Castle.DynamicProxy;
using Castle.Facilities.TypedFactory;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using SyveRia.Interfaces;
using SyveRia.Interfaces.Factories;
using SyveRia.Models;
using SyveRia.Services;
using SyveRia.Utils;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SyveRia
{
    public class ModuleInsteller : IWindsorInstaller
    {
        private readonly bool _enableServiceTrace;

        /// <summary>
        /// Types registered by hand in Install; DefaultResolve returns false for them, so the
        /// Services and Models scans skip them.
        /// </summary>
        private static List<Type> HasCustomResolve { get; } = new List<Type>()
        {
            typeof(IRoutingAreaService),
            typeof(PolygonRoutingAreaService),
            typeof(BoundingBoxRoutingAreaService),
            typeof(ConvexHullRoutingAreaService),
            typeof(IRoomFinder),
            typeof(RoomFinder),
            typeof(IRoomFinderFactory)
        };

        /// <summary>
        /// Registered by the BasedOn singleton scan; DefaultResolve keeps the transient scans from
        /// registering them as well.
        /// </summary>
        private static List<Type> SingletonResolve { get; } = new List<Type>()
        {
            typeof(IMethodPerformanceCounterService),
            typeof(MethodPerformanceCounterService)
        };

        public ModuleInsteller(bool enableServiceTrace)
        {
            _enableServiceTrace = enableServiceTrace;
        }

        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(Component.For<PolygonRoutingAreaService>().LifestyleTransient());
            container.Register(Component.For<BoundingBoxRoutingAreaService>().LifestyleTransient());
            container.Register(Component.For<ConvexHullRoutingAreaService>().LifestyleTransient());

            container.Register(
                    Component.For<IRoomFinderFactory>().AsFactory(),

                    //Type factory registration requires that all types implement an interface. If you want to resolve the types themselves you should just register the types separately, or use a base interface.
                    Component.For<IRoomFinder>().ImplementedBy<RoomFinder>().LifestyleTransient()
                );

            // No lifestyle is given, so Windsor's default singleton applies and one interceptor
            // instance serves every proxied call.
            container.Register(Component
                .For<IInterceptor>()
                .ImplementedBy<StopWatchInterceptor>()
            );

            // Picks every class whose namespace contains "SyveRia.Services" apart from the
            // excluded lists, exposed under its default interfaces.
            var def = Classes.FromAssembly(Assembly.GetExecutingAssembly())
                .Where(c => c.Namespace.Contains("SyveRia.Services") &&
                            DefaultResolve(c))
                .WithService.DefaultInterfaces();

            // The interceptor is attached only to this Services scan and only when tracing is on.
            // Anywhere is a property that completes the interceptor setting, so its value is
            // discarded.
            if (_enableServiceTrace) def.Configure(c => { _ = c.Interceptors(InterceptorReference.ForType<StopWatchInterceptor>()).Anywhere; });

            // Registered after Configure so the interceptor, when set, is part of this
            // registration.
            container.Register(def.LifestyleTransient());

            // Loads the assembly by the name "SyveRia", while the other scans use the executing
            // assembly.
            container.Register(Classes.FromAssemblyNamed("SyveRia")
                .BasedOn<IMethodPerformanceCounterService>()
                .WithService.DefaultInterfaces()
                .LifestyleSingleton());

            //Class Service Register
            container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
                .Where(c => c.Namespace.Contains("SyveRia.Models") &&
                            DefaultResolve(c))
                .WithService.DefaultInterfaces().LifestyleTransient());
        }

        /// <summary>
        /// True means the type is left to the namespace scans; false when either exclusion list
        /// holds it.
        /// </summary>
        private bool DefaultResolve(Type type)
        {
            return !HasCustomResolve.Contains(type) && !SingletonResolve.Contains(type);
        }
    }
}
