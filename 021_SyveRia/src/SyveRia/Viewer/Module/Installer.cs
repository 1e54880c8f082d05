/*
 * Windsor installer that scans the assembly holding this code and registers each class in the
 * SyveRia.Viewer.Services and SyveRia.Viewer.Models namespaces under its default interfaces,
 * transient, so every resolve creates a new object.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Castle.Windsor.Installer;
using System.Reflection;

namespace SyveRia.Viewer.Module
{
    public class Installer : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, Castle.MicroKernel.SubSystems.Configuration.IConfigurationStore store)
        {
            container.Register(
                Castle.MicroKernel.Registration.Classes.FromAssembly(Assembly.GetExecutingAssembly())
                .Where(c => c.Namespace?.StartsWith("SyveRia.Viewer.Services") == true)
                .WithService.DefaultInterfaces()
                .LifestyleTransient());

            container.Register(
                Castle.MicroKernel.Registration.Classes.FromAssembly(Assembly.GetExecutingAssembly())
                .Where(c => c.Namespace?.StartsWith("SyveRia.Viewer.Models") == true)
                .WithService.DefaultInterfaces()
                .LifestyleTransient());
        }
    }
}
