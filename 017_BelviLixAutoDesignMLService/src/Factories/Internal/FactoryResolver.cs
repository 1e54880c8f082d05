/*
 * Meant to turn a generic type into its factory; as written, Resolve throws
 * ArgumentOutOfRangeException for every T, with the type name in the message.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;

namespace BelviLix.AutoDesign.ML.Service.Factories.Internal;

internal static class FactoryResolver
{
    #region Private

    #region Properties

    /// <summary>
    /// Resolved once during type initialization, so IRuntimeService must already be registered in
    /// DIContainer.Instance when this class is first touched.
    /// </summary>
    private static IRuntimeService RuntimeService { get; } = Container.Resolve<IRuntimeService>();

    private static IDIContainer Container => DIContainer.Instance;

    /// <summary>
    /// Built once and shared for the life of the type, unlike each ModuleInfoFactory.Create call.
    /// </summary>
    private static IModuleInfo CommonModuleInfo { get; } = ModuleInfoFactory.Create();

    private static AppType CurrentAppType => RuntimeService.CurrentApp.Type;

    private static string CurrentAppAbbr => CurrentAppType.ToAbbreviation();

    private static string CurrentModuleAbbreviation => CommonModuleInfo.ModuleAbbreviation;
	#endregion

	#endregion

	#region Internal

	internal static T Resolve<T>()
    {
        string factoryTypeName = typeof(T).Name;

        throw new ArgumentOutOfRangeException($"Generic type '{factoryTypeName}' could not be resolved to a factory.");
    }

    #endregion
}
