/*
 * Loads the module's settings into the static AllSettings and drives ribbon UI setup and updates
 * from them. The commands read AllSettings when they are constructed and when they tag parts, so
 * InitializeOnStartup must have succeeded first.
 */
using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.AutoCAD.FenmeRen.Commands;
using DalneNex.Connect.AutoCAD.FenmeRen.Settings;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Enums;
using DalneNex.Connect.Common.Interfaces;
using RenriRix.Data;
using System;
using System.Collections.Generic;

namespace DalneNex.Connect.AutoCAD.FenmeRen
{
    public class GALSARENApp : GALSARENAppBase, IConnectModule
    {
        public override string Key { get; protected set; } = "FenmeRen";
        public static AppSettings AllSettings { get; private set; }

        public void Initialize()
        {
            // Only a standalone load starts up from here; otherwise the method returns without
            // doing anything.
            if (!IsStandalone)
                return;

            if (InitializeOnStartup(true))
                InitializeModuleUIOnStartup();
        }

        /// <summary>
        /// Initialize the AutoCAD plugin - execute charachteristic actions that should be executed when the plugin is loaded
        /// </summary>
        public override bool InitializeOnStartup(bool checkForUpdates)
        {
            try
            {
                LoadModule(checkForUpdates, out AppSettings appSettings);
                // AllSettings is replaced only when LoadModule finishes; after an exception it
                // keeps its previous value, which is null on a first load.
                AllSettings = appSettings;
            }
            catch (Exception ex)
            {
                ErrorUtils.HandleError(ex);
                return false;
            }

            return true;
        }

        public override bool InitializeModuleUIOnStartup(List<ConnectFeatureInfo> featureInfos = null)
        {
            if (featureInfos != null)
                AllSettings.ApplyFeatureInfosToButtons(featureInfos);

            // Dereferences AllSettings when feature infos are given, and passes it on, so a failed
            // startup leaves this with null settings.
            return base.InitializeModuleUIOnStartup(AllSettings);
        }

        public override bool TryUpdateModuleFeaturesAndUI(List<ConnectFeatureInfo> featureInfos)
        {
            // Changes are applied before the buttons are updated from the same list, and the UI
            // refresh comes last, so the refresh sees both.
            ApplyChanges(featureInfos);

            AllSettings.ApplyFeatureInfosToButtons(featureInfos);

            return TryUpdateModuleUI();
        }
    }
}
