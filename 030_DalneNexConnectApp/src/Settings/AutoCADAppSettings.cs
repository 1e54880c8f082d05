/*
 * Holds the AutoCAD-specific application settings. The constructor runs the base Initialize and
 * then sets the app name, app type, ribbon tab and panel names and connection settings. Static
 * helpers build report info for Connect itself, BelviLix and AutoCAD, and each one logs and
 * returns null on failure, so callers receive a missing entry instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DalneNex.Connect.AutoCAD;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Enums;
using DalneNex.Connect.Common.Utils;
using BelviLix.Plugins.CAD.Utils;
using RenriRix.Data;
using RenriRix.Data.Config;
using RenriRix.Data.Report;
using RenriRix.Enums;
using BelviLix.AutoDesign.Common.Utils;
using System.Globalization;
using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;

namespace DalneNex.Connect.App.Settings
{
    public class AutoCADAppSettings : ApplicationSettings
    {
        /// <summary>
        /// A new object is built on each access, so versions and PlatformID are read afresh every
        /// time. PlatformID is "MC" when BelviLix is loaded and "ACA" otherwise.
        /// </summary>
        public static ConfigParameter ConfigParameter => new ConfigParameter
        {
            ConnectVersion = AssemblyUtils.GetVersion(),
            BelviLixVersion = MCUtils.GetBelviLixVersionNumber(),
            PlatformVersion = ACADUtils.GetAutoCADVersion(),
            PlatformID = MCUtils.IsBelviLixLoaded(false) ? "MC" : "ACA"
        };
        /// <summary>
        /// Created in the constructor and holding the plugin version string.
        /// </summary>
        public ConnectionSettings ConnSettings { get; set; }

        public AutoCADAppSettings()
        {
            // Runs before the assignments below, so the values set afterwards replace anything it
            // set for those properties.
            Initialize();

            AppName = $"BelviLix Connect {AssemblyUtils.GetVersionStr()}";
            AppType = ApplicationType.AutocadWelvidor;

            var uiSettings = new AutoCADUISettings
            {
                TabNames = new List<string> { "BelviLix Connect" },
                PanelName = "BelviLix Connect",
                AssemblyName = Assembly.GetExecutingAssembly().Location
            };
            AutoCADSettings = uiSettings;

            ConnSettings = new ConnectionSettings { PluginVersion = AssemblyUtils.GetVersionStr() };
        }

        #region Report Getters

        /// <summary>
        /// Used when the controller runtime is initialized, before the settings object exists,
        /// which is why these getters are static.
        /// </summary>
        public static ReportApplicationInfo TryGetApplicationInfoForReport()
        {
            try
            {
                return new ReportApplicationInfo()
                {
                    Type = RenriRix.Enums.AppType.GALSARENAutoCAD,
                    Title = AssemblyUtils.GetApplicationTitle(),
                    Version = AssemblyUtils.GetVersion(),
                    Culture = MCUtils.GetLanguage()
                };
            }
            catch(Exception e)
            {
                ErrorUtils.LogError($"{nameof(TryGetApplicationInfoForReport)} call failed.", e);
                return null;
            }
        }

        public static ReportApplicationInfo TryGetBelviLixInfoForReport()
        {
            try
            {
                return new ReportApplicationInfo()
                {
                    Type = RenriRix.Enums.AppType.BelviLixAutoCAD,
                    Title = "BelviLix for AutoCAD",
                    Version = MCUtils.GetBelviLixVersionFromRegistry(),
                    Culture = MCUtils.TryGetBelviLixLanguage(out var cultureName) ? new CultureInfo(cultureName) : default
                };
            }
            catch (Exception e)
            {
                ErrorUtils.LogError($"{nameof(TryGetBelviLixInfoForReport)} call failed.", e);
                return null;
            }
        }

        public static ReportApplicationInfo TryGetPlatformInfoForReport()
        {
            try
            {
                // Culture here is the current thread culture at call time, not a language read
                // from AutoCAD.
                return new ReportApplicationInfo()
                {
                    Type = RenriRix.Enums.AppType.Autocad,
                    Title = ACADUtils.GetAutoCADTitle(),
                    Version = ACADUtils.GetAutoCADVersion(),
                    Culture = CultureInfo.CurrentCulture
                };
            }
            catch (Exception e)
            {
                ErrorUtils.LogError($"{nameof(TryGetPlatformInfoForReport)} call failed.", e);
                return null;
            }
        }

        #endregion
    }
}
