using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.ServiceApp.Factories.Internal;
using System;

namespace BelviLix.AutoDesign.ServiceApp.Extensions.Internal
{

    internal static class AppServicesExtension
    {
        /// <summary>
        /// Created on first use and cached for the process lifetime, so every caller shares one
        /// module info instance.
        /// </summary>
        private static Lazy<IModuleInfo> _ModuleInfo = new(() => ModuleInfoFactory.Create());
        /// <summary>
        /// Gets the "BelviLix.AutoDesign.ServiceApp" module information.
        /// </summary>
        /// <param name="services"></param>
        /// <returns>Current module information</returns>
        public static IModuleInfo GetModuleInfo(this IAppServices services) => _ModuleInfo.Value;

        /// <summary>
        /// Resolved lazily from the container on first access rather than at type load, so the
        /// container must be set up before the first call.
        /// </summary>
        private static Lazy<IMADStateMachine> _StatusService = new(() => DIContainer.Instance.Resolve<IMADStateMachine>());
        /// <summary>
        /// Resolves the status service
        /// </summary>
        /// <param name="services"></param>
        /// <returns></returns>
        public static IMADStateMachine GetStatusService(this IAppServices services) => _StatusService.Value;
    }
}
