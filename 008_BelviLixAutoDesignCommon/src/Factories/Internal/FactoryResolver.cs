/*
 * Resolve<T> throws ArgumentOutOfRangeException for every T, naming the type in the message. The
 * static auto-properties resolve IRuntimeService and build the common module info through
 * ModuleInfoFactory once, at type initialization. The app type and the abbreviations are
 * recomputed on each read.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;

namespace BelviLix.AutoDesign.Common.Factories.Internal
{
    internal static class FactoryResolver
    {
        private static IDIContainer Container => DIContainer.Instance;
        private static IRuntimeService RuntimeService { get; } = Container.Resolve<IRuntimeService>();
        
        private static AppType CurrentAppType => RuntimeService.CurrentApp.Type;
        private static string CurrentAppAbbr => CurrentAppType.ToAbbreviation();
        private static string CurrentModuleAbbreviation => CommonModuleInfo.ModuleAbbreviation;

        private static IModuleInfo CommonModuleInfo { get; } = ModuleInfoFactory.Create();

        internal static T Resolve<T>()
        {
            var name = typeof(T).Name;

            throw new ArgumentOutOfRangeException($"Generic type '{name}' could not be resolved to a factory.");
        }
    }
}
