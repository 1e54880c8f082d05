/*
 * Builds one shared Windsor container for the viewer on the first call, adding the typed-factory
 * facility and the viewer, adapter and radiator-connections UI installers; later calls find it set
 * and change nothing.
 */
using Castle.Windsor.Installer;
using SyveRia.Viewer.Module;
using RadiatorConnections.UI.Interfaces;

namespace SyveRia.Viewer
{
    public static class ViewerModule
    {
        /// <summary>
        /// Serialises creation so concurrent first calls build only one container.
        /// </summary>
        private static object installationLock = new object();
        /// <summary>
        /// Public and writable; if reset to null, the next Initialize builds a fresh container.
        /// </summary>
        public static Castle.Windsor.WindsorContainer Container = null;

        public static void Initialize()
        {
            lock (installationLock)
            {
                if (Container == null)
                {
                    Container = new Castle.Windsor.WindsorContainer();
                    // The routing engine's factories (045's ModuleInsteller) are typed factories.
                    Container.AddFacility<Castle.Facilities.TypedFactory.TypedFactoryFacility>();
                    // The adapter's dependency installer is given ModuleInstallOptions.None.
                    Container.Install(new Module.Installer());
                    Container.Install(new Module.DependencyInstaller());
                    Container.Install(new SyveRia.Adapter.Module.Installer());
                    Container.Install(new SyveRia.Adapter.Module.DependencyInstaller(BelviLix.AutoDesign.Common.Enums.ModuleInstallOptions.None));
                    Container.Install(new RadiatorConnections.UI.Installers.Module());
                }
            }
        }
    }

}
