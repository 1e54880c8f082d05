/*
 * Holds the AutoCAD-specific settings that sit on top of CommonSettings: the UI button list, the
 * currently active button, the duct stub defaults and an optional update checker. Initialization
 * runs the common part first. It then fixes the platform, creates and starts an update checker
 * when asked, builds the cache folder name and resets the duct settings. IsInitialized reports
 * true only once both layers have finished.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;

namespace DalneNex.Connect.AutoCAD
{
    public class ApplicationSettings : CommonSettings
    {
        /// <summary>
        /// Set only at the end of InitializeApplicationSettings, so an exception earlier in that
        /// method leaves the settings reported as not initialized.
        /// </summary>
        protected bool ApplicationSettingsInitialized;

        public ApplicationSettings()
        {
        }

        public override bool IsInitialized
        {
            get
            {
                return CommonSettingsInitialized && ApplicationSettingsInitialized;
            }
        }

        public string XRecordKeyManufacturerName { get; set; } = "ManufacturerName";

        public AutoCADUISettings AutoCADSettings { get; set; }

        public AutoCADButton ActiveButton { get; set; }

        public string XRecordKey { get; set; }

        public AutoCADDuctSettings DuctSettings { get; set; }

        /// <summary>
        /// The extra parameters are ignored; only the update flag is passed on.
        /// </summary>
        public override void Initialize(bool checkForUpdates, params object[] parameters)
        {
            InitializeApplicationSettings(checkForUpdates);
        }

        public void InitializeApplicationSettings(bool checkForUpdate)
        {
            base.InitializeCommonSettings(checkForUpdate);
            this.Platform = CADPlatForm.AutoCAD;
            if (checkForUpdate)
            {
                this.PluginUpdater = new UpdateChecker();
                this.PluginUpdater.Initialize();
            }
            // The cache folder is a fixed label followed by the executing assembly's version, so
            // each plugin version gets its own folder name.
            this.CacheFolder = string.Format("{0} {1}", "MagiCloud BelviLix AutoCAD", GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly()));
            // Replaced on every initialization, which discards any series id or size list set
            // before it.
            this.DuctSettings = new AutoCADDuctSettings();
            this.ApplicationSettingsInitialized = true;
        }

        /// <summary>
        /// A null list does nothing; otherwise AutoCADSettings must already be set. The change
        /// summary written to changes is dropped.
        /// </summary>
        public void ApplyFeatureInfosToButtons(List<ConnectFeatureInfo> infos)
        {
            if (infos != null)
            {
                string changes;
                ButtonUtils.ApplyChanges(this.AutoCADSettings.Buttons, infos, out changes);
            }
        }

        /// <summary>
        /// The returned feature starts hidden and disabled, including by default, but marked to use
        /// a token.
        /// </summary>
        public ConnectFeatureInfo GetDefaultAppSettings(string appKey, string appHelpKey, Type appType)
        {
            ConnectFeatureInfo info = new ConnectFeatureInfo();
            info.IsEnabled = false;
            info.IsVisible = false;
            info.IsEnabledByDefault = false;
            info.Key = appKey;
            info.HelpKey = appHelpKey;
            info.UseToken = true;
            info.CommandType = appType;
            return info;
        }
    }
}
