/*
 * Hands out one module info object for this assembly, built on first request and then cached for
 * the life of the process.
 */
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Feedback.Factories.Internal;
using System;

namespace BelviLix.AutoDesign.Feedback.Extensions.Internal
{
    internal static class AppServicesExtension
    {
        /// <summary>
        /// Lazy defers the build until first use; the services argument passed in is never read.
        /// </summary>
        private static Lazy<IModuleInfo> _ModuleInfo = new(() => ModuleInfoFactory.Create());

        /// <summary>
        /// Factory method for creating the current module's module information.
        /// </summary>
        public static IModuleInfo GetModuleInfo(this IAppServices services) => _ModuleInfo.Value;
    }
}
