/*
 * Builds the API module's info from this assembly, the fixed abbreviation API and the current
 * application type. The runtime service is resolved once when the class is first used, but the app
 * type is read from it on each Create. ResolveInternal caches the result, so through that path
 * Create runs once per process.
 */
using System.Reflection;

using BelviLix.AutoDesign.API.Internal.Extensions;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;

using static BelviLix.AutoDesign.Common.Services.DIContainer;

namespace BelviLix.AutoDesign.API.Internal.Factories
{
	internal static class ModuleInfoFactory
	{
		static IDIContainer Container => Instance;
		static IRuntimeService RuntimeService { get; } = Container.Resolve<IRuntimeService>();
		static AppType CurrentAppType => RuntimeService.CurrentApp.Type;
		static string CurrentAppAbbr => CurrentAppType.ToAbbreviation();
		static string CurrentModuleAbbreviation => "API";

		internal static IModuleInfo Create()
		{
			// GetExecutingAssembly returns the assembly that contains this factory.
			return new ModuleInfo(Assembly.GetExecutingAssembly(), CurrentModuleAbbreviation, CurrentAppType);
		}
	}
}
