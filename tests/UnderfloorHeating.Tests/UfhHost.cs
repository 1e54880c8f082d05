using System.Linq;
using Castle.MicroKernel.ModelBuilder.Inspectors;
using Castle.MicroKernel.Registration;
using Castle.Windsor;

namespace UnderfloorHeating.Tests
{
    /// <summary>
    /// The container of the viewer's routing library, registered as
    /// MLUfhRoutingLibrary.Installers.Module.Initialize does (the Preview installer, then the
    /// services of the library, BL, Common and SyveRia). Under Mono the WPF shape builder among
    /// the Preview services has members that cannot be loaded, so the property-injection
    /// inspector, which reads every property, is taken off this container first.
    /// </summary>
    public static class UfhHost
    {
        public static readonly WindsorContainer Container = Build();

        private static WindsorContainer Build()
        {
            var container = new WindsorContainer();
            var builder = container.Kernel.ComponentModelBuilder;
            builder.Contributors.OfType<PropertiesDependenciesModelInspector>().ToList().ForEach(builder.RemoveContributor);

            container.Install(new UnderfloorHeating.Preview.Installers.Installer());
            foreach (var assembly in new[] { "MLUfhRoutingLibrary", "UnderfloorHeating.BL", "UnderfloorHeating.Common", "SyveRia" })
            {
                container.Register(Classes.FromAssemblyNamed(assembly).Where(Component.IsInNamespace(assembly + ".Services"))
                    .WithService.DefaultInterfaces().LifestyleTransient());
            }
            return container;
        }
    }
}
