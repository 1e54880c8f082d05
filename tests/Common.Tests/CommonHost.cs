/*
 * The fixture gives each test in the Common collection a prepared folder and configuration. It
 * creates a unique temp folder and writes config.json from the template in Data, with {PORT}
 * replaced by a free loopback port. It records that file's path as the online configuration
 * address in the registry, then initializes configuration and installs the three module
 * installers. xUnit builds one instance for the collection, so every test shares this setup.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Models.Configuration.Args;
using BelviLix.AutoDesign.Common.Services.Configuration;
using Castle.Windsor;
using Microsoft.Win32;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Starts Common the way a host program does: configuration first, then the Common and Forms
    /// installers into one Windsor container. Every test class shares it, since Common keeps its
    /// container and runtime info in static state.
    /// </summary>
    public class CommonHost
    {
        /// <summary>
        /// Unique per test run through the Guid; nothing here deletes it.
        /// </summary>
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "CommonTests_" + Guid.NewGuid().ToString("N"));
        public static string LogFile => Path.Combine(Dir, "logs", "common.log");
        /// <summary>
        /// Chosen once, when the type is first used; FeedbackTests listens on this same port.
        /// </summary>
        public static int FeedbackPort { get; } = FreePort();
        public static string ConfigFile => Path.Combine(Dir, "config.json");

        public CommonHost()
        {
            Directory.CreateDirectory(Dir);
            var template = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "config.json"));
            // The port written here is the one the HTTP listener in FeedbackTests opens.
            File.WriteAllText(ConfigFile, template.Replace("{PORT}", FeedbackPort.ToString()));
            // The online configuration address is a setting in the registry.
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Welvidor Oy\BelviLix Automatic Design", "ConfigApiUrl", ConfigFile);

            // The same app info serves as current, design and platform app; its name "Common
            // Tests" becomes the dialog caption.
            var app = new ApplicationInfo(AppType.UnitTest, "Common Tests", new Version(1, 0, 0));
            ConfigurationService.Initialize(new ConfigurationArgs
            {
                CurrentApp = app, DesignApp = app, PlatformApp = app, TempPath = Dir,
                LogType = LogType.TxtFile, LogFile = LogFile,
                HasWindowsRegistryAccess = true, IsGUIEnabled = true, DialogTechUsed = DialogTechType.Forms,
            });
            Container = new WindsorContainer();
            Container.Install(new BelviLix.AutoDesign.Common.Module.Installer());
            Container.Install(new BelviLix.AutoDesign.Common.Forms.Module.Installer());
            Container.Install(new BelviLix.AutoDesign.Feedback.Module.Installer());
        }

        public IWindsorContainer Container { get; }

        private static int FreePort()
        {
            // Port 0 lets the operating system pick an unused port, which is read back and then
            // released.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }

    /// <summary>
    /// The name must match the [Collection("Common")] attribute on the test classes that share
    /// CommonHost.
    /// </summary>
    [CollectionDefinition("Common")]
    public class CommonCollection : ICollectionFixture<CommonHost> { }
}
