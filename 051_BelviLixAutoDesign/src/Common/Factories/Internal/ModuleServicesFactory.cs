/*
 * Builds IModuleServices for the common layer from three dependencies held in static read-only
 * properties. Their initializers run once, when the class is first used. Every Create therefore
 * returns a new ModuleServices that shares the same app services, error code factory and module
 * info.
 */
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Internal;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Internal;

namespace BelviLix.AutoDesign.Common.Factories.Internal
{
    internal static class ModuleServicesFactory
    {
        private static IDIContainer Container
        {
            get
            {
                return DIContainer.Instance;
            }
        }
        internal static IModuleServices Create()
        {
            return new ModuleServices(AppServices, ModuleInfo, ErrorCodeFactory);
        }

        /// <summary>
        /// If any of these initializers throws, the type initializer fails, and every later use of
        /// this class throws TypeInitializationException.
        /// </summary>
        private static IAppServices AppServices { get; } = Container.Resolve<IAppServices>();
        private static IMADErrorCodeFactory ErrorCodeFactory { get; } = FactoryResolver.Resolve<IMADErrorCodeFactory>();
        private static IModuleInfo ModuleInfo { get; } = ModuleInfoFactory.Create();
    }
}
