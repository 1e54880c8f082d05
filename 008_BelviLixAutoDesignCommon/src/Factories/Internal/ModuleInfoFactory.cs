/*
 * Builds a new ModuleInfo on each Create for the assembly that contains this code, not the
 * caller's assembly. It uses the fixed abbreviation "COMM" and the current app type, which is read
 * from the runtime service at call time. The runtime service itself is resolved once, when the
 * type initializes.
 */
using System.Reflection;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Services;

namespace BelviLix.AutoDesign.Common.Factories.Internal
{
    internal static class ModuleInfoFactory
    {
        private static IDIContainer Container => DIContainer.Instance;
        private static IRuntimeService RuntimeService { get; } = Container.Resolve<IRuntimeService>();

        private static AppType CurrentAppType => RuntimeService.CurrentApp.Type;
        private static string CurrentAppAbbr => CurrentAppType.ToAbbreviation();
        private static string CurrentModuleAbbreviation => "COMM";

        internal static IModuleInfo Create() => new ModuleInfo(Assembly.GetExecutingAssembly(),
                                                               CurrentModuleAbbreviation,
                                                               CurrentAppType);
    }
}
