/*
 * Holds the runtime service and API module info, resolved through the container when the class is
 * first used, and derives the current app type and abbreviations from them on each read. Resolve
 * maps no type to a factory: every call throws ArgumentOutOfRangeException naming the requested
 * type.
 */
using System;

using BelviLix.AutoDesign.API.Internal.Extensions;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;

using static BelviLix.AutoDesign.Common.Services.DIContainer;

namespace BelviLix.AutoDesign.API.Internal.Factories
{
	static class FactoryResolver
	{
		static IDIContainer Container => Instance;
		static IRuntimeService RuntimeService { get; } = Container.Resolve<IRuntimeService>();
		static AppType CurrentAppType => RuntimeService.CurrentApp.Type;
		static string CurrentAppAbbr => CurrentAppType.ToAbbreviation();
		static string CurrentModuleAbbreviation => CommonModuleInfo.ModuleAbbreviation;
		/// <summary>
		/// Goes through ResolveInternal, so it shares the cached module info used elsewhere in the
		/// API.
		/// </summary>
		static IModuleInfo CommonModuleInfo { get; } = Container.ResolveInternal<IModuleInfo>();

		internal static T Resolve<T>()
		{
			var typeName = typeof(T).Name;
			throw new ArgumentOutOfRangeException($"Generic type '{typeName }' could not be resolved to a factory.");
		}
	}
}
