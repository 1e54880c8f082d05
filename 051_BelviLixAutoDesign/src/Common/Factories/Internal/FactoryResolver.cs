/*
 * Static lookup point for module-specific factories. Its static properties read the runtime
 * service and build the Common module info. The static initializers run in source order the first
 * time the class is touched, so IRuntimeService is resolved before ModuleInfoFactory.Create runs.
 * Any exception in them surfaces as a TypeInitializationException. Resolve itself only reports the
 * requested type name in the exception it throws.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Services;

namespace BelviLix.AutoDesign.Common.Factories.Internal
{
    internal static class FactoryResolver
    {
        #region Methods

        static Interfaces.Services.IDIContainer Container => DIContainer.Instance;

        /// <summary>
        /// Resolved once during type initialization and kept for the life of the process.
        /// </summary>
        static IRuntimeService RuntimeService { get; }
            = Container.Resolve<IRuntimeService>();

        static AppType CurrentAppType => RuntimeService.CurrentApp.Type;

        static string CurrentAppAbbr => CurrentAppType.ToAbbreviation();

        /// <summary>
        /// Built once; ModuleInfoFactory.Create resolves its own runtime service rather than
        /// reusing this one.
        /// </summary>
        static IModuleInfo CommonModuleInfo { get; }
            = ModuleInfoFactory.Create();


        static string CurrentModuleAbbreviation => CommonModuleInfo.ModuleAbbreviation;

        /// <summary>
        /// Resolve a module-specific factory. No factory can currently be resolved, so this always throws.
        /// </summary>
        /// <typeparam name="T">Factory type, typically interface</typeparam>
        /// <returns></returns>
        internal static T Resolve<T>()
        {
            // Only the short type name is reported, so generic arguments and namespaces do not
            // appear in the message.
            string type = typeof(T).Name;

            throw new ArgumentOutOfRangeException($"Generic type '{type}' could not be resolved to a factory.");
        }

        #endregion

    }
}
