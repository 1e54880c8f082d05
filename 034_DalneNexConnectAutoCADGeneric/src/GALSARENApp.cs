/*
 * Module entry point that loads the application settings into a static property and then builds
 * the ribbon UI from them. Mollier reads that static property for its app name and product
 * selection. Startup runs only in standalone mode, and UI setup follows only if loading succeeded,
 * since it reads AllSettings. Feature updates apply the changed feature data, copy it onto the
 * buttons, then refresh the UI, in that order.
 */
using DalneNex.Connect.AutoCAD.Generic.Settings;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common;
using System;
using System.Collections.Generic;
using DalneNex.Connect.Common.Interfaces;
using Autodesk.AutoCAD.Runtime;

namespace DalneNex.Connect.AutoCAD.Generic
{
    public class GALSARENApp : GALSARENAppBase, IConnectModule
    {
        #region Properties

        public override string Key { get; protected set; } = "DalneNexGeneric";

        /// <summary>
        /// Set only by a successful InitializeOnStartup; Mollier reads it for its app name and when
        /// constructing its product selection.
        /// </summary>
        public static AppSettings AllSettings { get; private set; }

        #endregion

        #region IConnectModule and IMCCAppBase methods

        public void Initialize()
        {
            //Interface method
            if (IsStandalone == false)
            {
                return;
            }

            if (InitializeOnStartup(true))
            {
                InitializeModuleUIOnStartup();
            }
        }

        public override bool InitializeOnStartup(bool checkForUpdates)
        {
            try
            {
                LoadModule(checkForUpdates, out AppSettings settings);
                AllSettings = settings;
            }
            catch (System.Exception ex)
            {
                ErrorUtils.HandleError(ex, null, null, null, null, false);
                // On failure AllSettings keeps its previous value, which is null on first load,
                // and Initialize then skips UI setup.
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

            return base.InitializeModuleUIOnStartup(AllSettings);
        }

        #endregion

        #region IShareFeatures and IFeaturesUpdater methods

        public override bool TryUpdateModuleFeaturesAndUI(List<ConnectFeatureInfo> featureInfos)
        {
            ApplyChanges(featureInfos);
            AllSettings.ApplyFeatureInfosToButtons(featureInfos);
            return TryUpdateModuleUI();
        }

        #endregion
    }
}
