using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Services;
using System.Reflection;

namespace SyveRia.Adapter.Factories.Internal
{
    /// <summary>
    /// Provides the module info of the Generation 1 Adapter assembly.
    /// </summary>
    internal static class ModuleInfoFactory
    {
        /// <summary>
        /// Runtime services.
        /// </summary>
        private static IRuntimeService RuntimeService { get; } = Container.Resolve<IRuntimeService>();

        /// <summary>
        /// Fixed abbreviation for this module. It is passed to ModuleInfo in Create.
        /// </summary>
        private static string CurrentModuleAbbreviation => Module.StaticValues.CurrentModuleAbbreviation;

        private static IDIContainer Container => DIContainer.Instance;

        /// <summary>
        /// Read each time it is used. RuntimeService is resolved once, when the class is first
        /// used, so DIContainer must be ready by then.
        /// </summary>
        private static AppType CurrentAppType => RuntimeService.CurrentApp.Type;

        private static string CurrentAppAbbr => CurrentAppType.ToAbbreviation();

        /// <summary>
        /// Creates the module info for generation 1 BelviLix.
        /// </summary>
        /// <returns>The module info for generation 1 BelviLix adapter layer.</returns>
        internal static IModuleInfo Create()
        {
            return new ModuleInfo(Assembly.GetExecutingAssembly(), CurrentModuleAbbreviation, CurrentAppType);
        }
    }
}
