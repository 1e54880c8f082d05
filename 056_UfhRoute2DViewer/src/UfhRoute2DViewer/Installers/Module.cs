/*
 * Builds one shared Castle Windsor container that resolves service classes from several assemblies
 * through their interfaces. Initialize must run before anything reads Container: the first call
 * fills it and later calls return at once. Each scan loads an assembly by name and keeps only the
 * classes in that assembly's Services namespace. It binds each class to its default interfaces and
 * makes it transient, so every resolve builds a new instance.
 */
using System.Reflection;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using UfhRoute2DViewer.Interfaces;
using UfhRoute2DViewer.Properties;
using UfhRoute2DViewer.Services;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.Common.Interfaces;

namespace UfhRoute2DViewer.Installers
{
    public class Module
    {
        /// <summary>
        /// Static and shared by the whole process, and null until Initialize has run.
        /// </summary>
        public static IWindsorContainer Container;

        public static void Initialize()
        {
            // The null check stops a second call from replacing the container and dropping the
            // registrations already made.
            if (Container == null)
            {
                Container = new WindsorContainer();
                // MLUfhRoutingLibrary Services
                Container.Register(Classes.FromAssemblyNamed("MLUfhRoutingLibrary")
                    .Where(Component.IsInNamespace("MLUfhRoutingLibrary.Services"))
                    .WithService.DefaultInterfaces().LifestyleTransient());
                // UfhRoute2DViewer Services
                Container.Register(Classes.FromAssemblyNamed("UfhRoute2DViewer")
                  .Where(Component.IsInNamespace("UfhRoute2DViewer.Services"))
                  .WithService.DefaultInterfaces().LifestyleTransient());
                // UnderFloorHeating BusinessLogicLayer Services
                Container.Register(Classes.FromAssemblyNamed("UnderfloorHeating.BL")
                   .Where(Component.IsInNamespace("UnderfloorHeating.BL.Services"))
                   .WithService.DefaultInterfaces()
                   .LifestyleTransient());
                // UnderFloorHeating Preview Services
                // The Preview installer also binds the SKBitmap render service the preview service needs.
                Container.Install(new UnderfloorHeating.Preview.Installers.Installer());
                // UnderFloorHeating Common Services and Models
                Container.Register(Classes.FromAssemblyNamed("UnderfloorHeating.Common")
                    .Where(Component.IsInNamespace("UnderfloorHeating.Common.Services"))
                    .WithService.DefaultInterfaces().LifestyleTransient());

                // SyveRia service classes are registered last, in the same way as the other
                // scanned assemblies.
                Container.Register(Classes.FromAssemblyNamed("SyveRia")
                    .Where(Component.IsInNamespace("SyveRia.Services"))
                    .WithService.DefaultInterfaces().LifestyleTransient());
            }
        }
    }
}
