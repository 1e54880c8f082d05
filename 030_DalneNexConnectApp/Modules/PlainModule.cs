// The plain module that each of the five modules under 030/Modules compiles in: a module with no features of its
// own yet, named after the last part of its assembly's name (DalneNex.Connect.AutoCAD.<Name>).
using System;
using System.Collections.Generic;
using System.Reflection;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Interfaces;

namespace DalneNex.Connect.AutoCAD.Modules
{
    /// <summary>
    /// InitializeOnStartup has to succeed before the UI and update methods run, because they read
    /// AllSettings, which stays null until then.
    /// </summary>
    public abstract class PlainModuleApp : GALSARENAppBase, IConnectModule
    {
        /// <summary>
        /// Only the length of the prefix is cut off, so the assembly name must begin with it. For
        /// example, DalneNex.Connect.AutoCAD.SymeRel gives SymeRel.
        /// </summary>
        internal static string Name { get; } = Assembly.GetExecutingAssembly().GetName().Name.Substring("DalneNex.Connect.AutoCAD.".Length);

        public override string Key { get; protected set; } = Name;

        /// <summary>
        /// A static field, so every instance of the type in the same assembly shares it.
        /// </summary>
        public static PlainModuleSettings AllSettings { get; private set; }

        public override bool InitializeOnStartup(bool checkForUpdates)
        {
            try
            {
                LoadModule(checkForUpdates, out PlainModuleSettings appSettings);
                // This is reached only when LoadModule returns, so a failed load leaves the
                // earlier value (null at first start).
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
            // With a null list, the buttons keep their loaded settings.
            if (featureInfos != null)
                AllSettings.ApplyFeatureInfosToButtons(featureInfos);

            return base.InitializeModuleUIOnStartup(AllSettings);
        }

        public override bool TryUpdateModuleFeaturesAndUI(List<ConnectFeatureInfo> featureInfos)
        {
            // The changes are applied before the button settings are updated and the UI is
            // rebuilt.
            ApplyChanges(featureInfos);

            AllSettings.ApplyFeatureInfosToButtons(featureInfos);

            return TryUpdateModuleUI();
        }
    }

    /// <summary>The module's place on the BelviLix Connect tab: its own panel, with no buttons.</summary>
    public class PlainModuleSettings : ApplicationSettings
    {
        public override void Initialize(bool checkForUpdates, params object[] parameters)
        {
            // This runs first, so the values set after it override whatever it loaded.
            InitializeApplicationSettings(checkForUpdates);
            ManufacturerName = PlainModuleApp.Name;
            AppName = $"{PlainModuleApp.Name} BelviLix Connect {GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())}";
            AppType = ApplicationType.SpecificManufacturer;
            // This gives each module its own key, for example BelviLixConnectSymeRel.
            XRecordKey = "BelviLixConnect" + PlainModuleApp.Name;
            // Every module shares the one BelviLix Connect tab and adds a panel named after
            // itself.
            AutoCADSettings = new AutoCADUISettings
            {
                TabName = "BelviLix Connect",
                TabNames = new List<string> { "BelviLix Connect" },
                PanelName = PlainModuleApp.Name,
                AssemblyName = Assembly.GetExecutingAssembly().Location
            };
        }
    }
}
