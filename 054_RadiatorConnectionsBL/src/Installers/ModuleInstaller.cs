/*
 * Registers this assembly's services and models with a Castle Windsor container, each transient
 * and exposed through its default interfaces. Two namespace scans pick up the classes, and
 * DefaultResolve drops any type listed in HasCustomResolve or SingletonResolve.
 * IRadiatorOrderingService is then bound by hand to RadiatorCircleOrderingService.
 */
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Services.Internal;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using System;
using System.Collections.Generic;

namespace RadiatorConnections.BL.Installers
{
    public class ModuleInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, Castle.MicroKernel.SubSystems.Configuration.IConfigurationStore store)
        {
            // The prefix match also takes sub-namespaces such as Services.Internal, and the ?.
            // chain with == true rejects types that have no namespace.
            container.Register(Classes.FromAssemblyNamed("RadiatorConnections.BL")
                .Where(c => c?.Namespace?.StartsWith("RadiatorConnections.BL.Services")==true && DefaultResolve(c))
                .WithService.DefaultInterfaces()
                .LifestyleTransient());

            container.Register(Classes.FromAssemblyNamed("RadiatorConnections.BL")
               .Where(c => c?.Namespace?.StartsWith("RadiatorConnections.BL.Models") == true && DefaultResolve(c))
               .WithService.DefaultInterfaces()
               .LifestyleTransient());

            // The scans skip this interface, so it is bound here; RadiatorOrderingService is also
            // in the skip list and gets no registration in this installer.
            container.Register(Component.For(typeof(IRadiatorOrderingService))
                .ImplementedBy(typeof(RadiatorCircleOrderingService))
                .LifestyleTransient());

        }

        private static List<Type> HasCustomResolve { get; } = new List<Type>
        {
            typeof(IRadiatorOrderingService),
            typeof(RadiatorCircleOrderingService),
            typeof(RadiatorOrderingService),
        };

        /// <summary>
        /// Empty, so at present it removes nothing from the scans.
        /// </summary>
        private static List<Type> SingletonResolve { get; } = new List<Type>()
        {
        };

        /// <summary>
        /// True only for types in neither list; DefaultResolve decides whether a scanned type is
        /// registered.
        /// </summary>
        private bool DefaultResolve(Type type)
        {
            return !HasCustomResolve.Contains(type) && !SingletonResolve.Contains(type);
        }
    }
}
