/*
 * Refreshes the ribbon UI for the modules handed over by the app. UpdateUI holds UILoadLock while
 * it applies feature infos first to the shared buttons and then to each module in list order.
 * TryUpdateUIOnIdle starts a load, then calls HandleUILoading on every AutoCAD Idle event until
 * the loading state reaches Done or an exception occurs, and either case detaches the handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Windows;
using DalneNex.Connect.App.Settings;
using DalneNex.Connect.AutoCAD;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Enums;
using DalneNex.Connect.Common.Interfaces;
using BelviLix.Plugins.CAD.Utils;
using RenriRix.Data.Config;

namespace DalneNex.Connect.App.Managers.UI
{
    public class AutoCADUIManager : UIManagerBase
    {
        /// <summary>
        /// Static, so building a new manager replaces the module list seen by every instance.
        /// </summary>
        private static List<IConnectModule> Apps { get; set; }

        public AutoCADUIManager(List<IConnectModule> apps)
        {
            Apps = apps;
        }

        #region Private methods

        protected override void TryUpdateUIOnIdle()
        {
            LoadingState = RibbonLoadingState.LoadStarted;
            TryUpdateUI();

            // The flag keeps the Idle handler from being attached twice when loads are started
            // repeatedly.
            if (!hasHandleAttachedToEvent)
            {
                Application.Idle += ApplicationOnIdle;
                hasHandleAttachedToEvent = true;
            }
        }

        private void ApplicationOnIdle(object sender, EventArgs idleEventArgs)
        {
            try
            {
                HandleUILoading();

                if (LoadingState == RibbonLoadingState.Done)
                {
                    // Detached once loading is done so the handler stops running on every idle
                    // cycle.
                    Application.Idle -= ApplicationOnIdle;
                    hasHandleAttachedToEvent = false;
                }
            }
            catch (Exception ex)
            {
                // Detached on failure too, so one error is reported once rather than on each idle
                // event.
                Application.Idle -= ApplicationOnIdle;
                hasHandleAttachedToEvent = false;
                ErrorUtils.HandleError(ex, true);
            }
        }

        protected override ConfigParameter GetConfigParam() => AutoCADAppSettings.ConfigParameter;

        protected override void UpdateUI()
        {
            lock (UILoadLock)
            {
                var featureInfos = GetFeatureInfos();

                // Depends on the app singleton and its AllSettings already existing when the UI is
                // updated.
                var acApp = GALSARENAutoCADApp.Instance;
                //Setup buttons
                acApp.AllSettings.ApplyFeatureInfosToButtons(featureInfos);

                //Update features and UI 
                foreach (var module in Apps)
                {
                    module.TryUpdateModuleFeaturesAndUI(featureInfos);
                }
            }
        }

        public override bool IsRibbonTabLoadedAndVisible()
        {
            // Only the first loaded module decides visibility, and the property pattern also skips
            // null entries.
            var firstLoadedModule = Apps.FirstOrDefault(a => a is { IsLoaded: true });
            return firstLoadedModule != null && firstLoadedModule.IsRibbonTabVisible();
        }

        protected override bool TryUpdateTabVisibilityIfChanges(string tabName, bool visible)
        {
            try
            {
                // True only when the visibility call succeeds and the tab row count changed; any
                // exception counts as no change.
                return AutoCADUI.TrySetTabVisibility(tabName, visible, out var tabRowCountChanged) && tabRowCountChanged;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        #endregion
    }
}
