using System;
using System.Collections.Generic;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Enums;
using RenriRix;
using RenriRix.Data.Config;
using RenriRix.Enums;

namespace DalneNex.Connect.Common
{
    /// <summary>Builds and updates the platform UI of the loaded modules from the feature infos.</summary>
    public abstract class UIManagerBase
    {
        protected readonly object UILoadLock = new object();

        protected RibbonLoadingState LoadingState { get; set; } = RibbonLoadingState.NotStarted;

        protected bool hasHandleAttachedToEvent;

        /// <summary>Updates the UI; errors are logged and false is returned.</summary>
        public bool TryUpdateUI()
        {
            try
            {
                UpdateUI();
                return true;
            }
            catch (Exception e)
            {
                ErrorUtils.HandleError(e, false);
                return false;
            }
        }

        protected internal virtual void TryUpdateUIOnIdle()
        {
            LoadingState = RibbonLoadingState.LoadStarted;
            TryUpdateUI();
        }

        /// <summary>On idle: loads the configuration if it is not yet loaded, updates the UI until the ribbon tab shows.</summary>
        protected void HandleUILoading()
        {
            if (LoadingState == RibbonLoadingState.Done)
                return;
            if (ConfigManager.ConfigLoadStatus == ConfigLoadStatus.NotLoaded)
                ConfigManager.Initialize(GetConfigParam());
            TryUpdateUI();
            if (IsRibbonTabLoadedAndVisible())
                LoadingState = RibbonLoadingState.Done;
        }

        protected List<ConnectFeatureInfo> GetFeatureInfos()
        {
            return ConfigManager.Feature.GetFeatures<ConnectFeatureInfo>();
        }

        protected virtual ConfigParameter GetConfigParam() => null;

        protected virtual void UpdateUI()
        {
        }

        public virtual bool IsRibbonTabLoadedAndVisible() => false;

        protected virtual bool TryUpdateTabVisibilityIfChanges(string tabName, bool visible) => false;
    }
}
