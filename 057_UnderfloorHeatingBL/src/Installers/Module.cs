/*
 * Builds one shared Castle Windsor container for the whole program and keeps it in the static
 * Container field. Initialize must run before anything reads Container. A second call does
 * nothing, because the container already exists.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Castle.Windsor.Installer;
using SyveRia.Services;

namespace UnderfloorHeating.BL.Installers
{
    public class Module
    {
        public static WindsorContainer Container;

        /// <summary>
        /// Install the castle windsor container
        /// </summary>
        public static void Initialize()
        {
            // Order of steps: installers from UnderfloorHeating.BL, then its Services classes,
            // then the Preview installer, then the SyveRia services. Each registered class is
            // resolved through its default interfaces as a new instance per resolve.
            if (Container == null)
            {
                Container = new WindsorContainer();
                Container.Install(FromAssembly.Named("UnderfloorHeating.BL"));
                Container.Register(Classes.FromAssemblyNamed("UnderfloorHeating.BL").Where(Component.IsInNamespace("UnderfloorHeating.BL.Services"))
                    .WithService.DefaultInterfaces().LifestyleTransient());
                Container.Install(new UnderfloorHeating.Preview.Installers.Installer());

                Container.Register(Classes.FromAssemblyNamed("SyveRia").Where(Component.IsInNamespace("SyveRia.Services"))
                    .WithService.DefaultInterfaces().LifestyleTransient());
            }
        }
    }
}
