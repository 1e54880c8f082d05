/*
 * Entry point that runs the tray app as a single instance, so a second launch is handed to the
 * running instance instead of starting another app. On startup it forces TLS 1.2 for web requests
 * and seeds the registry's news timestamps if they were never set. It then stores the news check
 * interval, applies the culture and blocks inside the app's message loop. Returning false
 * afterwards tells the base class not to continue into its own run loop.
 */
using System;
using Microsoft.VisualBasic.ApplicationServices;
using System.Net;
using System.Configuration;
using MagiCloudCommon;

namespace MagiSystray
{
    public class MagiSystraySingleInstanceManager : WindowsFormsApplicationBase
    {
        public static MagiSystrayApp App { get; private set; }
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                new MagiSystraySingleInstanceManager().Run(args);
            }
            catch (Exception) { }
        }

        public MagiSystraySingleInstanceManager()
        {
            IsSingleInstance = true;
        }

        protected override bool OnStartup(StartupEventArgs eventArgs)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            var registry = new MagiRegistry();
            if (registry.NewsLastCheckTime == null)
            {
                registry.NewsLastCheckTime = registry.NewsLastShownTime = registry.InstallTime;
                registry.ShowNews = true;
            }
            // The configured interval is floored at 86400 seconds (one day). A setting of 3600
            // still stores 86400, while 172800 is kept. A non-numeric setting throws here.
            registry.NewsCheckIntervalSeconds = Math.Max(Int32.Parse(ConfigurationManager.AppSettings.Get("newsCheckIntervalSeconds") ?? "86400"), 86400);
            registry.SetCulture();
            App = new MagiSystrayApp();
            App.Run(eventArgs.CommandLine);
            return false;
        }
        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
        }
    }
}
