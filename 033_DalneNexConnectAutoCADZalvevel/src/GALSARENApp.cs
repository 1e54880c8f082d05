/*
 * Starts the module. In standalone mode it loads settings into the static AllSettings, then builds
 * the ribbon UI only if loading succeeded. Later feature updates apply the changes, push the
 * feature infos onto the buttons and refresh the UI.
 */
using DalneNex.Connect.AutoCAD.Zalvevel.Settings;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace DalneNex.Connect.AutoCAD.Zalvevel
{
   public class GALSARENApp : GALSARENAppBase, IConnectModule
   {
      public override string Key { get; protected set; } = "Zalvevel";

      public static AppSettings AllSettings { get; private set; }

      public void Initialize()
      {
         if(!IsStandalone)
         {
            return;
         }

         if(InitializeOnStartup(checkForUpdates: true))
         {
            InitializeModuleUIOnStartup();
         }
      }

      public override bool InitializeOnStartup(bool checkForUpdates)
      {
         try
         {
            LoadModule(checkForUpdates, out AppSettings allSettings);
            AllSettings = allSettings;
         }
         catch(Exception exc)
         {
            // Load errors are handled here and reported as false, so Initialize skips building the
            // UI.
            exc.HandleError();
            return false;
         }

         return true;
      }

      public override bool InitializeModuleUIOnStartup(List<ConnectFeatureInfo> featureInfos = null)
      {
         if(featureInfos != null)
         {
            // AllSettings must already be loaded; a null list keeps the button states set by
            // AppSettings.
            AllSettings.ApplyFeatureInfosToButtons(featureInfos);
         }

         return base.InitializeModuleUIOnStartup(AllSettings);
      }

      public override bool TryUpdateModuleFeaturesAndUI(List<ConnectFeatureInfo> featureInfos)
      {
         // Order matters: changes first, then button states, then the UI refresh that reads them.
         ApplyChanges(featureInfos);
         AllSettings.ApplyFeatureInfosToButtons(featureInfos);

         return TryUpdateModuleUI();
      }
   }
}
