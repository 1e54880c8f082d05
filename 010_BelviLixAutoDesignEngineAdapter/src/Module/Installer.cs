/*
 * Registers this assembly's own classes into Castle Windsor by namespace fragment, each under its
 * default interfaces. Services are registered as singletons, while factories and models are
 * transient. AutoDesignService is kept out of the scans by the HasCustomResolve list. It is
 * registered explicitly instead, as transient, under both IAutoDesignService and the routing
 * interface. After all registrations, a resource service is resolved once through
 * DIContainer.Instance.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Engine.Adapter.Interfaces.Services;
using BelviLix.AutoDesign.Engine.Adapter.Services;
using BelviLix.AutoDesign.Engine.Interfaces.Services;
using BelviLix.AutoDesign.Models.Interfaces;
using System;
using System.Collections.Generic;
using Castle.MicroKernel.SubSystems.Configuration;
using System.Reflection;

namespace BelviLix.AutoDesign.Engine.Adapter.Module
{
    public class Installer : IWindsorInstaller
    {
        /// <summary>
        /// Types listed here are excluded from every namespace scan. As shown, the list is empty,
        /// so it excludes nothing.
        /// </summary>
        private static List<Type> Unresolvable { get; } = new List<Type>();
        /// <summary>
        /// Types that the scans skip because Install registers them by hand. Adding a type here
        /// without registering it elsewhere leaves it unregistered by this installer.
        /// </summary>
        private static List<Type> HasCustomResolve { get; } = new List<Type> { typeof(AutoDesignService) };
        /// <summary>
        /// The scans match with Contains, so any namespace holding "Adapter.Services" anywhere
        /// qualifies, for example "BelviLix.AutoDesign.Engine.Adapter.Services".
        /// </summary>
        private const string ModuleRootNamespace = "Adapter";

        private IWindsorContainer Container { get; set; }

        /// <summary>
        /// Because the scans exclude AutoDesignService, the explicit component registration is its
        /// only one here. The resource service is resolved last, after every registration has been
        /// made.
        /// </summary>
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            Container = container;

            // Services
            container.Register(Classes
                .FromAssembly(Assembly.GetExecutingAssembly())
                .Where(c => c.Namespace.Contains($"{ModuleRootNamespace}.Services") && CanResolve(c))
                .WithService.DefaultInterfaces()
                .LifestyleSingleton());

            // Dependable services
            container.Register(Component
                .For(typeof(IAutoDesignService), typeof(IRoutingService<IMADParameter, IMADResult>))
                .ImplementedBy<AutoDesignService>()
                .LifestyleTransient());

            // Factories
            container.Register(Classes
                .FromAssembly(Assembly.GetExecutingAssembly())
                .Where(c => c.Namespace.Contains($"{ModuleRootNamespace}.Factories") && CanResolve(c))
                .WithService.DefaultInterfaces()
                .LifestyleTransient());

            // Models
            container.Register(Classes
                .FromAssembly(Assembly.GetExecutingAssembly())
                .Where(c => c.Namespace.Contains($"{ModuleRootNamespace}.Models") && CanResolve(c))
                .WithService.DefaultInterfaces()
                .LifestyleTransient());

            InitializeModuleResources();
        }

        /// <summary>
        /// Checks against exclusion lists if the class can be resolved
        /// </summary>
        /// <param name="type">type to check</param>
        /// <returns>true if resolvable</returns>
        private bool CanResolve(Type type)
        {
            // A type is resolvable only when it appears in neither list. For example,
            // AutoDesignService gives false here and is skipped by the services scan.
            return !Unresolvable.Contains(type) && !HasCustomResolve.Contains(type);
        }

        /// <summary>
        /// Install time resources that are project scope related and should always be intialized first and foremost on
        /// program start.
        /// </summary>
        private void InitializeModuleResources()
        {
            // The returned instance is discarded, so the call only forces the resource service to
            // be built. It resolves through DIContainer.Instance, not through the container
            // parameter given to Install.
            DIContainer.Instance.Resolve<IResourceService>();
        }
    }
}
