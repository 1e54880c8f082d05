/*
 * Builds the module info for this assembly from the executing assembly, the module abbreviation
 * and the type of the running host application.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Feedback.Module;
using System;
using System.Reflection;

namespace BelviLix.AutoDesign.Feedback.Factories.Internal
{
    internal static class ModuleInfoFactory
    {
        private static string CurrentModuleAbbreviation => StaticValues.CurrentModuleAbbreviation;

        private static IDIContainer Container => DIContainer.Instance;

        /// <summary>
        /// Resolved when the class is first used, so the container must already provide
        /// IRuntimeService; a failure there surfaces as a TypeInitializationException.
        /// </summary>
        private static IRuntimeService RuntimeService { get; } = Container.Resolve<IRuntimeService>();

        private static AppType CurrentAppType => RuntimeService.CurrentApp.Type;

        private static string CurrentAppAbbr => CurrentAppType.ToAbbreviation();

        /// <summary>
        /// GetExecutingAssembly returns the assembly holding this code, so the info describes the
        /// feedback module itself.
        /// </summary>
        internal static IModuleInfo Create() => new ModuleInfo(Assembly.GetExecutingAssembly(), CurrentModuleAbbreviation, CurrentAppType);
    }
}
