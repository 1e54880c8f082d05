/*
 * At startup, initializes the module, takes a JSON path from the first command-line argument or a
 * default file, and shows that file's parameters in the viewer in developer mode.
 */
using System.Collections.Generic;
using Castle.MicroKernel;
using RadiatorConnections.UI.Enums;
using RadiatorConnections.UI.Installers;
using RadiatorConnections.UI.Interfaces;
using RadiatorConnections.UI.Utilities;

namespace RadiatorConnections.UI
{
    using System.Windows;
    using System.Reflection;
    using Module = RadiatorConnections.UI.Installers.Module;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            // Runs before the container is read below.
            Module.Initialize();
           
            // A null event or no arguments gives the default path.
            string jsonPath = (e?.Args.Length > 0) ? e.Args[0] : ".\\rc_demo.json";
            // The path is handed to the resolved provider as the named argument "jsonPath"; a null
            // container passes null instead of a provider.
            Module.ShowParametersInViewer(Module.Container?.Resolve<IViewerParameterProvider>(
                Arguments.FromNamed(new Dictionary<string, object>() { { "jsonPath", jsonPath } })), UIMode.DeveloperMode, null, true);
            
        }
    }
}
