using Castle.Facilities.TypedFactory;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using RadiatorConnections.UI.Enums;
using RadiatorConnections.UI.Interfaces;
using RadiatorConnections.UI.Services;
using SyveRia;

namespace RadiatorConnections.UI.Installers
{
    /// <summary>
    /// Composition root of the viewer: one static Windsor container. Installed into another
    /// container (the SyveRia viewer's), it registers the viewer's services there and takes that
    /// container as its own.
    /// </summary>
    public class Module : IWindsorInstaller
    {
        public static IWindsorContainer Container;

        /// <summary>
        /// Builds the container once, with the router and the radiator connections services
        /// installed as the SyveRia adapter installs them, and then the viewer's own services.
        /// </summary>
        public static void Initialize()
        {
            if (Container == null)
            {
                var container = new WindsorContainer();
                container.AddFacility<TypedFactoryFacility>();
                SyveRiaModule.Container = container;
                container.Install(new ModuleInsteller(false));
                container.Install(new RadiatorConnections.BL.Installers.ModuleInstaller());
                container.Install(new Module());
            }
        }

        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            Container ??= container;
            // The SyveRia viewer installs this module twice into one container; the second time
            // finds the services registered.
            if (container.Kernel.HasComponent(typeof(IViewerManager)))
                return;
            container.Register(
                Component.For<IViewerManager>().ImplementedBy<ViewerManager>().LifestyleTransient(),
                Component.For<IViewerParameterProvider>().ImplementedBy<ViewerParameterProvider>().LifestyleTransient());
        }

        /// <summary>
        /// Opens the viewer on the parameters the provider gives and returns its manager; a modal
        /// viewer returns once it is closed.
        /// </summary>
        public static IViewerManager ShowParametersInViewer(IViewerParameterProvider vpp, UIMode mode, string title, bool showAsDialog)
        {
            var manager = Container.Resolve<IViewerManager>();
            manager.ShowViewer(vpp, mode, title, showAsDialog);
            return manager;
        }
    }
}
