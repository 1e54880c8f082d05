/*
 * Starts the Brinebex module. InitializeOnStartup loads the module settings into the static
 * AllSettings that the commands read, and the UI is built only after that load succeeds.
 * Initialize does both only for a standalone run. The other overrides push feature infos onto the
 * settings' buttons before building or updating the module UI.
 */
using Autodesk.AutoCAD.Windows;


using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Enums;

using System;
using System.Collections.Generic;

using AcApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    public class GALSARENApp : GALSARENAppBase
    {
        /// <summary>
        /// This stays null until InitializeOnStartup succeeds; the command classes read their
        /// settings and AppName from here.
        /// </summary>
        public static AppSettings AllSettings { get; private set; }

        public override string Key { get; protected set; } = "Brinebex";

        public void Initialize()
        {
            if (!IsStandalone)
            {
                return;
            }

            if (InitializeOnStartup())
            {
                InitializeModuleUIOnStartup();
            }
        }

        public override bool InitializeOnStartup(bool checkForUpdates = true)
        {
            try
            {
                this.LoadModule(checkForUpdates, out AppSettings settings);
                AllSettings = settings;
            }
            catch (Exception ex)
            {
                ErrorUtils.HandleError(ex);
                // A failed load is handed to HandleError, and AllSettings keeps its earlier value.
                return false;
            }

            return true;
        }

        public override bool InitializeModuleUIOnStartup(List<ConnectFeatureInfo> featureInfos = null)
        {
            if (featureInfos != null)
            {
                AllSettings.ApplyFeatureInfosToButtons(featureInfos);
            }

            return InitializeModuleUIOnStartup(AllSettings);
        }

        public override bool TryUpdateModuleFeaturesAndUI(List<ConnectFeatureInfo> featureInfos)
        {
            ApplyChanges(featureInfos);
            AllSettings.ApplyFeatureInfosToButtons(featureInfos);
            return TryUpdateModuleUI();
        }
    }
}
