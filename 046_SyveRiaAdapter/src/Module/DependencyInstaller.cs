/*
 * Builds the module's Windsor container in a fixed order. The radiator connection score installer
 * runs first, then the container is published through SyveRiaModule.Container, and the module,
 * radiator and preview installers follow. In between, types in the Services and Models namespaces
 * of the UnderfloorHeating.Common and UnderfloorHeating.BL assemblies are registered as transient
 * under their default interfaces. When LegacyUFHServicePerformanceTrace is enabled, the Services
 * registrations get the StopWatchInterceptor and the Models registrations never do. The ML service
 * installer runs last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Core;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using SyveRia.Utils;
using UnderfloorHeating.Common;
using RadiatorConnectionsInstaller = BelviLix.AutoDesign.ML.RadiatorConnections.Score.Module.Installer;

namespace SyveRia.Adapter.Module
{
	/// <summary>
	/// DependencyInstaller used for module installion.
	/// </summary>
	public class DependencyInstaller : IWindsorInstaller
	{
		/// <summary>
		/// Flags given at construction; only LegacyUFHServicePerformanceTrace is read from them
		/// here.
		/// </summary>
		BelviLix.AutoDesign.Common.Enums.ModuleInstallOptions _options;
		public DependencyInstaller(BelviLix.AutoDesign.Common.Enums.ModuleInstallOptions options)
		{
			_options = options;
		}

		/// <summary>
		/// Known services injected based on _options.
		/// </summary>
		private static List<Type> HasCustomResolve { get; } = new();

		/// <inheritdoc />
		public void Install(IWindsorContainer container, IConfigurationStore store)
		{
			container.Install(new RadiatorConnectionsInstaller());

			// The container is kept in a static field, so a later install replaces it for every
			// user of SyveRiaModule.
			SyveRiaModule.Container = container;
			var isTestMode = _options.IsModuleInstallOptionEnabled(ModuleInstallOptions.LegacyUFHServicePerformanceTrace);
			// Adds StopWatchInterceptor at any position in a component's interceptor chain; the
			// discard only drops the returned descriptor.
			ConfigureDel configureDel = c => _ = c.Interceptors(InterceptorReference.ForType<StopWatchInterceptor>()).Anywhere;

			// The same trace flag is passed on to ModuleInsteller.
			container.Install(new ModuleInsteller(isTestMode));

			// Installing classes from submodules.
			container.Install(new RadiatorConnections.BL.Installers.ModuleInstaller());

			var underfloorHeatingCommon = Classes
				.FromAssemblyNamed("UnderfloorHeating.Common")
				.Where(c => c?.Namespace?.StartsWith("UnderfloorHeating.Common.Services") == true)
				.WithService.DefaultInterfaces();
			if (isTestMode)
				underfloorHeatingCommon.Configure(configureDel.Invoke);
			container.Register(underfloorHeatingCommon.LifestyleTransient());

			container.Register(Classes
				.FromAssemblyNamed("UnderfloorHeating.Common")
				.Where(c => c?.Namespace?.StartsWith("UnderfloorHeating.Common.Models") == true)
				.WithService.DefaultInterfaces().LifestyleTransient());

			container.Install(new UnderfloorHeating.Preview.Installers.Installer());

			var underfloorHeating = Classes
				.FromAssemblyNamed("UnderfloorHeating.BL")
				.Where(c => c?.Namespace?.StartsWith("UnderfloorHeating.BL.Services") == true)
				.WithService.DefaultInterfaces();
			if (isTestMode)
				underfloorHeating.Configure(configureDel.Invoke);
			container.Register(underfloorHeating.LifestyleTransient());
			container.Register(Classes
				.FromAssemblyNamed("UnderfloorHeating.BL")
				.Where(c => c?.Namespace?.StartsWith("UnderfloorHeating.BL.Models") == true)
				.WithService.DefaultInterfaces().LifestyleTransient());


			container.Install(new BelviLix.AutoDesign.ML.Service.Module.Installer());
		}

		/// <summary>
		/// Returns whether an  option exist yet (parameter is to avoid duplicated injection).
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		private bool CanResolve(Type type)
		{
			// Returns true for any type not listed in HasCustomResolve.
			return !HasCustomResolve.Contains(type);
		}

		/// <summary>
		/// The signature takes one component registration, which is why configureDel.Invoke can be
		/// passed straight to Configure.
		/// </summary>
		private delegate void ConfigureDel(ComponentRegistration c);
	}
}
