/*
 * Builds one process-wide Castle Windsor container that registers the service classes of five
 * named assemblies, and later tears it down. Initialize fills the static Container only when it is
 * null, so calling it again keeps the existing container. Release disposes the container and
 * resets the field to null, which lets a later Initialize build a new one. Callers resolve
 * services through Container between the two calls.
 */
using Castle.Core;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using System;

namespace MLUfhRoutingLibrary.Installers
{
    public class Module
    {
        /// <summary>
        /// Shared by every caller in the process; it stays null until Initialize runs and becomes
        /// null again after Release.
        /// </summary>
        public static WindsorContainer Container;

        public static void Initialize()
        {
            // Guarding on null makes a repeated call a no-op instead of registering the same
            // classes a second time.
            if (Container == null)
            {
                // create a fresh instance of a castle windsor container
                Container = new WindsorContainer();

                // series of regstration used to setup our container from our assemblies
                Container.Register(Classes.FromAssemblyNamed("UnderfloorHeating.Preview").Where(Component.IsInNamespace("UnderfloorHeating.Preview.Services")).WithService.DefaultInterfaces().LifestyleTransient());
                Container.Register(Classes.FromAssemblyNamed("MLUfhRoutingLibrary").Where(Component.IsInNamespace("MLUfhRoutingLibrary.Services")).WithService.DefaultInterfaces().LifestyleTransient());
                Container.Register(Classes.FromAssemblyNamed("UnderfloorHeating.BL").Where(Component.IsInNamespace("UnderfloorHeating.BL.Services")).WithService.DefaultInterfaces().LifestyleTransient());
                Container.Register(Classes.FromAssemblyNamed("UnderfloorHeating.Common").Where(Component.IsInNamespace("UnderfloorHeating.Common.Services")).WithService.DefaultInterfaces().LifestyleTransient());
                Container.Register(Classes.FromAssemblyNamed("SyveRia").Where(Component.IsInNamespace("SyveRia.Services")).WithService.DefaultInterfaces().LifestyleTransient());
            }
        }

        public static void Release()
        {
            if (Container != null)
            {
                Console.WriteLine("Releasing the container...");

                // we need to release all the components that are contained in the same order that they were registered.

                Container.Release(Classes.FromAssemblyNamed("UnderfloorHeating.Preview").Where(Component.IsInNamespace("UnderfloorHeating.Preview.Services")).WithService.DefaultInterfaces().LifestyleTransient());
                Container.Release(Classes.FromAssemblyNamed("MLUfhRoutingLibrary").Where(Component.IsInNamespace("MLUfhRoutingLibrary.Services")).WithService.DefaultInterfaces().LifestyleTransient());
                Container.Release(Classes.FromAssemblyNamed("UnderfloorHeating.BL").Where(Component.IsInNamespace("UnderfloorHeating.BL.Services")).WithService.DefaultInterfaces().LifestyleTransient());
                Container.Release(Classes.FromAssemblyNamed("UnderfloorHeating.Common").Where(Component.IsInNamespace("UnderfloorHeating.Common.Services")).WithService.DefaultInterfaces().LifestyleTransient());
                Container.Release(Classes.FromAssemblyNamed("SyveRia").Where(Component.IsInNamespace("SyveRia.Services")).WithService.DefaultInterfaces().LifestyleTransient());

                // disposing the container releases every tracked component it still holds
                Container.Dispose();
                // Clearing the field lets Initialize create a fresh container; otherwise the
                // disposed container would be kept.
                Container = null;
            }
        }
    }
}
