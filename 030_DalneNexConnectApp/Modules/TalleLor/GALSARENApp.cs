// The TalleLor module that the Connect application (030) loads: a module with no features of its own yet.
using System;
using System.Collections.Generic;
using System.Reflection;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Interfaces;

namespace DalneNex.Connect.AutoCAD.TalleLor
{
    public class GALSARENApp : GALSARENAppBase, IConnectModule
    {
        public override string Key { get; protected set; } = "TalleLor";

        public static AppSettings AllSettings { get; private set; }

        public override bool InitializeOnStartup(bool checkForUpdates)
        {
            try
            {
                LoadModule(checkForUpdates, out AppSettings appSettings);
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

            return base.InitializeModuleUIOnStartup(AllSettings);
        }

        public override bool TryUpdateModuleFeaturesAndUI(List<ConnectFeatureInfo> featureInfos)
        {
            ApplyChanges(featureInfos);

            AllSettings.ApplyFeatureInfosToButtons(featureInfos);

            return TryUpdateModuleUI();
        }
    }

    /// <summary>The module's place on the BelviLix Connect tab: its own panel, with no buttons.</summary>
    public class AppSettings : ApplicationSettings
    {
        public override void Initialize(bool checkForUpdates, params object[] parameters)
        {
            InitializeApplicationSettings(checkForUpdates);
            ManufacturerName = "TalleLor";
            AppName = $"TalleLor BelviLix Connect {GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())}";
            AppType = ApplicationType.SpecificManufacturer;
            XRecordKey = "BelviLixConnectTalleLor";
            AutoCADSettings = new AutoCADUISettings
            {
                TabName = "BelviLix Connect",
                TabNames = new List<string> { "BelviLix Connect" },
                PanelName = "TalleLor",
                AssemblyName = Assembly.GetExecutingAssembly().Location
            };
        }
    }
}
