/*
 * Supplies IModuleServices objects for the API layer, built from services resolved out of the
 * shared DIContainer.Instance. The first Create call runs Initialize, which resolves the runtime,
 * module info, app services and error code factory into static properties. Every later call reuses
 * those same instances and only builds a new ModuleServices around them.
 */
using BelviLix.AutoDesign.API.Internal.Extensions;
using BelviLix.AutoDesign.API.Internal.Interfaces.Services;
using BelviLix.AutoDesign.API.Internal.Services;
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using System;

namespace BelviLix.AutoDesign.API.Internal.Factories
{
    internal static class ModuleServicesFactory
    {
        /// <summary>
        /// Guards the one-time resolution in Initialize and is never reset, so the static
        /// properties keep whatever the first resolution returned.
        /// </summary>
        static bool isInitialized = false;
        private static IDIContainer Container
        {
            get
            {
                return DIContainer.Instance;
            }
        }

        private static IRuntimeService RuntimeInstance { get; set; }
        private static IAppServices AppServicesInstance { get; set; }
        private static IMADErrorCodeFactory ErrorCodeFactoryInstance { get; set; }
        private static IModuleInfo ModuleInfo { get; set; }

        private static void Initialize()
        {
            isInitialized = true;
            RuntimeInstance = Container.Resolve<IRuntimeService>();
            ModuleInfo = Container.ResolveInternal<IModuleInfo>();
            AppServicesInstance = Container.Resolve<IAppServices>();
            ErrorCodeFactoryInstance = Container.ResolveInternal<IMADErrorCodeFactory>();
        }

        internal static IModuleServices Create()
        {
            if (!isInitialized)
            {
                isInitialized = true;
                Initialize();
            }

            // Only the runtime is checked, and it is not passed on; the other three values go to
            // ModuleServices even if they are null.
            if (RuntimeInstance == null)
                throw new ApplicationException("Runtime (IRuntimeService) hasn't been initialized.");

            return new ModuleServices(AppServicesInstance, ModuleInfo, ErrorCodeFactoryInstance);
        }
    }
}
