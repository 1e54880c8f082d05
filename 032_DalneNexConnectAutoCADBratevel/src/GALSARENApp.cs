/*
 * Acts as the module entry point. Initialize continues only in standalone mode, loads settings
 * into the static AllSettings, and builds the ribbon UI only when loading succeeded. Hosts can
 * instead pass feature infos, which are copied onto the buttons before the UI is built or
 * refreshed.
 */
using System;
using System.Collections.Generic;
using DalneNex.Connect.AutoCAD.Bratevel.Commands;
using DalneNex.Connect.AutoCAD.Bratevel.Settings;
using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Interfaces;

using Bom = DalneNex.Connect.AutoCAD.Bratevel.Commands.Bom;

namespace DalneNex.Connect.AutoCAD.Bratevel
{
    public class GALSARENApp : GALSARENAppBase, IConnectModule
    {
        public override string Key { get; protected set; } = "Bratevel";
        /// <summary>
        /// Shared by Bom and the UI code and set only by InitializeOnStartup, so it stays null if
        /// loading throws.
        /// </summary>
        public static AppSettings AllSettings { get; private set; }

        public void Initialize()
        {
            if (!IsStandalone)
                return;
            if (InitializeOnStartup(true))
                InitializeModuleUIOnStartup();
        }

        public override bool InitializeOnStartup(bool checkForUpdates)
        {
            try
            {
                LoadModule(checkForUpdates, out AppSettings settings);
                AllSettings = settings;
            }
            catch (Exception ex)
            {
                // The error is reported and false is returned, so Initialize skips building the
                // UI.
                ErrorUtils.HandleError(ex);
                return false;
            }
            return true;
        }

        public override bool InitializeModuleUIOnStartup(List<ConnectFeatureInfo> featureInfos = null)
        {
            // With no host infos, the buttons keep the defaults that AppSettings already applied.
            if (featureInfos != null)
            {
                AllSettings.ApplyFeatureInfosToButtons(featureInfos);
            }

            return base.InitializeModuleUIOnStartup(AllSettings);
        }

        public override bool TryUpdateModuleFeaturesAndUI(List<ConnectFeatureInfo> featureInfos)
        {
            // Feature changes go in first, and the buttons are updated before the UI refresh reads
            // them.
            ApplyChanges(featureInfos);
            AllSettings.ApplyFeatureInfosToButtons(featureInfos);
            return TryUpdateModuleUI();
        }
    }
}
