using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.GRPC.Factories.Internal;
using System;

namespace BelviLix.AutoDesign.Feedback.Extensions.Internal
{
    /// <summary>
    /// <see langword="internal"/> extension methods for <see cref="IAppServices"/>.
    /// </summary>
    internal static class AppServicesExtension
    {
        /// <summary>
        /// Gets the module network info.
        /// </summary>
        /// <param name="services"></param>
        /// <returns></returns>
        public static IModuleInfo GetModuleInfo(this IAppServices services)
        {
            // Created on first access and shared by every caller. Default Lazy mode runs the
            // factory once across threads, and a thrown exception is cached and rethrown.
            return _ModuleInfo.Value;
        }

        /// <summary>
        /// Static, so one module info instance serves every IAppServices instance.
        /// </summary>
        private static Lazy<IModuleInfo> _ModuleInfo = new Lazy<IModuleInfo>(() => ModuleInfoFactory.Create());
    }
}
