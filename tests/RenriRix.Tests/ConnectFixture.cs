/*
 * Starts the cloud server at the config service address held by ConfigManager's loader, then sets
 * up ConfigManager's runtime info and configuration and keeps the load status for the tests. The
 * server is started before Initialize, so the configuration can be loaded from it. Dispose clears
 * the inside-Connect flag and stops the server.
 */
using System;
using System.IO;
using CloudService;
using RenriRix;
using RenriRix.Data;
using RenriRix.Data.Config;
using RenriRix.Data.Report;
using RenriRix.Enums;
using Xunit;

namespace RenriRix.Tests
{
    /// <summary>
    /// Starts the cloud service stand-in at the address of RenriRix.settings.json and sets up
    /// ConfigManager the way the Connect app (030) does when AutoCAD loads it.
    /// </summary>
    public class ConnectFixture : IDisposable
    {
        public CloudServer Server { get; }
        public ConfigLoadStatus LoadStatus { get; }

        public ConnectFixture()
        {
            // The server serves the files of the "data" folder beside the test assembly.
            Server = new CloudServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), ConfigManager.Loader.ConfigServiceUrl);
            Server.Start();

            ConfigManager.IsInsideConnectCode = true;
            ConfigManager.InitializeRuntime(new ControllerRuntimeInfo
            {
                TempDirName = "BelviLix Connect for AutoCAD 1.0",
                DialogTitle = "BelviLix Connect 1.0",
                EOWPNamePrefix = "mcca25",
                Application = new ReportApplicationInfo { Type = AppType.GALSARENAutoCAD, Title = "BelviLix Connect", Version = new Version(1, 0) },
                Platform = new ReportApplicationInfo { Type = AppType.Autocad, Title = "AutoCAD", Version = new Version(25, 0) }
            });
            ConfigManager.DialogTitle = "BelviLix Connect 1.0";
            // Initialize is called after the runtime info and dialog title are set, and its result
            // tells whether the service was reached.
            LoadStatus = ConfigManager.Initialize(new ConfigParameter
            {
                ConnectVersion = new Version(1, 0),
                PlatformVersion = new Version(25, 0),
                PlatformID = "ACA"
            });
        }

        public void Dispose()
        {
            ConfigManager.IsInsideConnectCode = false;
            Server.Dispose();
        }
    }

    /// <summary>
    /// xUnit creates one fixture for every class in the "Connect" collection and does not run those
    /// classes in parallel, so the server and the static ConfigManager are shared.
    /// </summary>
    [CollectionDefinition("Connect")]
    public class ConnectCollection : ICollectionFixture<ConnectFixture>
    {
    }
}
