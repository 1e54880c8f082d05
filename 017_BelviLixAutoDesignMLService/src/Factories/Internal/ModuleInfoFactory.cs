/*
 * Creates module info for this assembly by combining the executing assembly, the MLSRV
 * abbreviation from StaticValues and the running app type.
 */
using System.Reflection;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.ML.Service.Module;

namespace BelviLix.AutoDesign.ML.Service.Factories.Internal;

internal static class ModuleInfoFactory
{
    #region Public

    internal static IModuleInfo Create()
    {
        // Each call returns a new ModuleInfo, and the app type is read from the runtime service at
        // call time.
        return new ModuleInfo(Assembly.GetExecutingAssembly(), CurrentModuleAbbreviation, CurrentAppType);
    }
    #endregion

    #region Private

    #region Properties

    /// <summary>
    /// Captured in the type initializer, so the container must already hold IRuntimeService.
    /// </summary>
    private static IRuntimeService RuntimeService { get; } = Container.Resolve<IRuntimeService>();

    private static IDIContainer Container => DIContainer.Instance;

    private static AppType CurrentAppType => RuntimeService.CurrentApp.Type;

    private static string CurrentAppAbbr => CurrentAppType.ToAbbreviation();

    private static string CurrentModuleAbbreviation => StaticValues.CurrentModuleAbbreviation;
	#endregion

	#endregion
}
