/*
 * Starts the viewer by initializing the installer module, choosing a demo JSON path and asking the
 * resolved viewer manager to show it. Any exception, including a missing file, ends up in a
 * message box rather than escaping startup.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using MoreLinq;
using UfhRoute2DViewer.Installers;
using UfhRoute2DViewer.Interfaces;

namespace UfhRoute2DViewer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                Installers.Module.Initialize();
                
                // With no arguments, or null event args, the path stays null, so the next line
                // falls back to ufh_demo.json beside the executing assembly.
                var demoFile = e?.Args.Length > 0 ? e.Args[0] : null;
                demoFile = demoFile ?? Path.Combine(
                               Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                               "ufh_demo.json");
                if (File.Exists(demoFile))
                    Installers.Module.Container.Resolve<IUfhDemoViewerManager>().ShowViewer(demoFile);
                else throw new ArgumentException($"Did not find file {demoFile}");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

    }
}
