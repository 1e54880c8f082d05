/*
 * Holds module-wide lookups initialised from the global DI container plus a generic Resolve entry
 * point. The static property initialisers run when the class is first touched, so the container
 * must already provide IRuntimeService at that moment, and the module info is built through
 * ModuleInfoFactory at the same time.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;

namespace BelviLix.AutoDesign.GRPC.Factories.Internal
{
	internal static class FactoryResolver
	{
		#region Private Properties and Getters

		private static IDIContainer Container => BelviLix.AutoDesign.Common.Services.DIContainer.Instance;

		/// <summary>
		/// Captured once at type initialisation; the app type and abbreviation below are read
		/// through it on every access.
		/// </summary>
		private static IRuntimeService RuntimeService { get; } = Container.Resolve<IRuntimeService>();
		private static AppType CurrentAppType => RuntimeService.CurrentApp.Type;
		private static string CurrentAppAbbr => CurrentAppType.ToAbbreviation();
		private static string CurrentModuleAbbreviation => CommonModuleInfo.ModuleAbbreviation;

		private static IModuleInfo CommonModuleInfo { get; } = ModuleInfoFactory.Create();

		#endregion

		#region Internal Methods

		internal static T Resolve<T>()
		{
			// The message names only the short type name, e.g. "List`1" for a List<int>, not its
			// namespace.
			var typeName = typeof(T).Name;
			throw new ArgumentOutOfRangeException($"Generic type '{typeName}' could not be resolved to a factory.");
		}
		#endregion
	}
}
