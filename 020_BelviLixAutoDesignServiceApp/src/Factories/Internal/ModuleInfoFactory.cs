using System.Reflection;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.ServiceApp.Module;

namespace BelviLix.AutoDesign.ServiceApp.Factories.Internal
{
	internal static class ModuleInfoFactory
	{
		#region Private Properties and Getters

		/// <summary>
		/// The same abbreviation LoggerInternalExtensions uses, so that log codes and module info
		/// name the same module.
		/// </summary>
		private static string CurrentModuleAbbreviation => StaticValues.CurrentModuleAbbreviation;

		private static IDIContainer Container => BelviLix.AutoDesign.Common.Services.DIContainer.Instance;

		/// <summary>
		/// Resolved once, when the type initializes; an exception thrown there makes every later
		/// use of this class fail with TypeInitializationException.
		/// </summary>
		private static IRuntimeService RuntimeService { get; } = Container.Resolve<IRuntimeService>();
		private static AppType CurrentAppType => RuntimeService.CurrentApp.Type;
		private static string CurrentAppAbbr => CurrentAppType.ToAbbreviation();

		#endregion

		#region Internal Methods

		internal static IModuleInfo Create() =>
			new ModuleInfo(Assembly.GetExecutingAssembly(),
											CurrentModuleAbbreviation,
											CurrentAppType);
		#endregion
	}
}
