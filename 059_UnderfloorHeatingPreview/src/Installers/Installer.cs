/*
 * Registers this assembly's components in a Windsor container: classes in the Services namespace
 * and in any namespace beginning with the Models prefix are bound to their default interfaces as
 * transient. The SkiaSharp bitmap render service is then bound explicitly. Types listed in
 * HasCustomResolve are left out of the Services scan, so only the explicit registration in
 * InstallCustom provides them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using UnderfloorHeating.Preview.Interfaces;
using UnderfloorHeating.Preview.Services;
using Component = Castle.MicroKernel.Registration.Component;

namespace UnderfloorHeating.Preview.Installers
{
	public class Installer : IWindsorInstaller
	{
		/// <summary>
		/// Both the interface and its implementation are listed, because the scan filter tests each
		/// scanned class against this list.
		/// </summary>
		private static List<Type> HasCustomResolve { get; } = new List<Type>
		{
			typeof(IUFHSolutionModelRenderService<SkiaSharp.SKBitmap>),
			typeof(UFHSolutionModelSKBitmapRenderService)
		};

		public void Install(IWindsorContainer container, Castle.MicroKernel.SubSystems.Configuration.IConfigurationStore store)
		{
			container.Register(
				Classes.FromAssemblyNamed("UnderfloorHeating.Preview")
					.Where(c => Component.IsInNamespace("UnderfloorHeating.Preview.Services").Invoke(c) && !CanResolve(c))
					.WithService.DefaultInterfaces()
					.LifestyleTransient()
			);

			container.Register(
				Classes.FromAssemblyNamed("UnderfloorHeating.Preview")
					.Where(c => c?.Namespace?.StartsWith("UnderfloorHeating.Preview.Models") == true)
					.WithService.DefaultInterfaces()
					.LifestyleTransient()
			);

			InstallCustom(container, store);
		}

		private void InstallCustom(IWindsorContainer container, Castle.MicroKernel.SubSystems.Configuration.IConfigurationStore store)
		{
			container.Register(Component.For<IUFHSolutionModelRenderService<SkiaSharp.SKBitmap>>().ImplementedBy<UFHSolutionModelSKBitmapRenderService>());
		}

		private bool CanResolve(Type type)
		{
			return HasCustomResolve.Contains(type);
		}
	}
}
