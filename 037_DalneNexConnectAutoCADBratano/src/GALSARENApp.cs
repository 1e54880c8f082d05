/*
 * Registers the Bratano module with AutoCAD and builds its settings: the feature info for the
 * three hood commands and the ribbon buttons that launch them. On a standalone load, Initialize
 * calls InitializeOnStartup, which loads the module and keeps the resulting AppSettings in a
 * static property. Only when that succeeds is the ribbon UI built.
 * AppSettings.InitializeAppSettings stores each command's feature info in that command's static
 * FeatureInfo, then builds one button per command carrying the same feature key. Later updates
 * pass new feature info through ApplyChanges and onto the buttons before the UI is refreshed.
 */
using System.Collections.Generic;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;
using DalneNex.Connect.AutoCAD.Bratano.Properties;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Enums;
using DalneNex.Connect.Common.Interfaces;
using DalneNex.Connect.Common.Models;

[assembly: ExtensionApplication(typeof(DalneNex.Connect.AutoCAD.Bratano.GALSARENApp))]

namespace DalneNex.Connect.AutoCAD.Bratano
{
    /// <summary>
    /// Implements IExtensionApplication interface and IConnectModule.
    /// Provides Initialize and Terminate methods to interact with an AutoCAD environment by extending its functionality.
    /// Implements IConnectModule for module specific methods.
    /// </summary>
    public class GALSARENApp : GALSARENAppBase, IConnectModule, IExtensionApplication
    {
        #region Properties

        /// <summary>
        /// Set only by InitializeOnStartup on success. The three commands read AppName and pass
        /// these settings to ProductSelection from here, so they depend on a successful load first.
        /// </summary>
        public static AppSettings AllSettings { get; private set; }

        public override string Key { get; protected set; } = "Bratano";
        #endregion

        #region IConnectModule
        /// <summary>
        /// Initializes all module components if GALSAREN is not launching it.
        /// </summary>
        public void Initialize()
        {
            // When the module is not standalone nothing happens here, and the UI is built only if
            // the startup load returned true, so a failed load adds no ribbon panel.
            if (IsStandalone)
            {
                if (InitializeOnStartup(checkForUpdates: true))
                {
                    InitializeModuleUIOnStartup();
                }
            }
        }
        /// <inheritdoc/>
        public override bool InitializeOnStartup(bool checkForUpdates)
        {
            // Any exception from loading is reported as a warning with FailedToInitializeModule
            // and turns into false; AllSettings then keeps its earlier value, which is null on a
            // first load.
            try
            {
                LoadModule(checkForUpdates, out AppSettings settings);
                AllSettings = settings;
            }
            catch (System.Exception e)
            {
                ErrorUtils.HandleError(e, ConnectErrorLevel.Warning, ConnectErrorCode.FailedToInitializeModule);

                return false;
            }
            return true;
        }

        /// <inheritdoc/>
        public override bool InitializeModuleUIOnStartup(List<ConnectFeatureInfo> featureInfos = null)
        {
            // A null list, the default, leaves the buttons as InitializeAppSettings set them; a
            // non-null list is applied before the base builds the UI from AllSettings.
            if (featureInfos != null)
            {
                AllSettings.ApplyFeatureInfosToButtons(featureInfos);
            }
            return base.InitializeModuleUIOnStartup(AllSettings);
        }
        /// <inheritdoc/>
        public override bool TryUpdateModuleFeaturesAndUI(List<ConnectFeatureInfo> featureInfos)
        {
            // Feature changes are applied first, then copied onto the buttons, and the caller gets
            // the result of the UI refresh.
            ApplyChanges(featureInfos);
            AllSettings.ApplyFeatureInfosToButtons(featureInfos);
            return TryUpdateModuleUI();
        }
        #endregion
    }

    /// <summary>
    /// Bratano-specific application settings: the fixed app identity, the three feature infos and
    /// the AutoCAD ribbon layout.
    /// </summary>
    public class AppSettings : ApplicationSettings
    {
        #region Override

        public override void Initialize(bool checkForUpdates, params object[] parameters)
        {
            // The extra parameters are ignored; only checkForUpdates is passed on.
            InitializeAppSettings(checkForUpdates);
        }

        #endregion
        public void InitializeAppSettings(bool checkForUpdates)
        {
            // The Bratano values below are assigned only after this base call returns.
            base.InitializeApplicationSettings(checkForUpdates);

            // The name is this fixed text followed by the executing assembly's version number, as
            // GetVersionNumber formats it.
            AppName = $"Bratano BelviLix Connect {GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())}";
            AppType = ApplicationType.AutoCAD;
            XRecordKey = "HoodData";
            ManufacturerName = "Bratano";
            PlainUseSupported = false;

            // All three features start disabled, hidden and off by default, with UseToken set and
            // UseBelviLixDialogs cleared.
            ConnectFeatureInfo insertInfo = new ConnectFeatureInfo()
            {
                IsEnabled = false,
                IsVisible = false,
                IsEnabledByDefault = false,
                Key = "BratanoMCSTInsertKitchenHood",
                HelpKey = "BratanoMCSTInsertKitchenHoodHelp",
                UseBelviLixDialogs = false,
                UseToken = true,
                CommandType = typeof(Search),
            };
            // Each command's Info getter returns this static value. It must be assigned before the
            // button list below reads FeatureInfo.Key, which would otherwise throw a
            // NullReferenceException on the first load.
            Search.FeatureInfo = insertInfo;

            ConnectFeatureInfo importInfo = new ConnectFeatureInfo()
            {
                IsEnabled = false,
                IsVisible = false,
                IsEnabledByDefault = false,
                Key = "BratanoMCSTImportKitchenHood",
                HelpKey = "BratanoMCSTImportKitchenHoodHelp",
                UseBelviLixDialogs = false,
                UseToken = true,
                CommandType = typeof(ImportHood),
            };
            ImportHood.FeatureInfo = importInfo;

            ConnectFeatureInfo exportInfo = new ConnectFeatureInfo()
            {
                IsEnabled = false,
                IsVisible = false,
                IsEnabledByDefault = false,
                Key = "BratanoMCSTExportKitchenHood",
                HelpKey = "BratanoMCSTExportKitchenHoodHelp",
                UseBelviLixDialogs = false,
                UseToken = true,
                CommandType = typeof(ExportHood),
            };
            ExportHood.FeatureInfo = exportInfo;

            var banner = Properties.Resources.Bratano_banner;
            // Places a panel named after the manufacturer on the BelviLix Connect tab. Each button
            // points back to its command by command name, class name and the feature key set
            // above.
            AutoCADUISettings autocadUiSettings = new AutoCADUISettings
            {
                TabName = "BelviLix Connect",
                TabNames = new List<string> { "BelviLix Connect", "BelviLix Plugins" },
                PanelName = ManufacturerName,
                AssemblyName = Assembly.GetExecutingAssembly().Location,
                Buttons = new List<AutoCADButton> { 
                                new AutoCADButton
                                   {
                                        // Each button gets its own ConnectionSettings holding the
                                        // same plugin version that appears in AppName.
                                        CommandName = Search.CommandName,
                                        FeatureKey = Search.FeatureInfo.Key,
                                        ButtonText = "Select Product",
                                        ToolTip = $"Configure products with {ManufacturerName} BelviLix Selection Tool and insert selected product to project.",
                                        LongDescription = string.Empty,
                                        ClassName = typeof(Search).FullName,
                                        Image = Properties.Resources.TH_insert16x16,
                                        LargeImage = Properties.Resources.TH_insert32x32,
                                        ToolTipImage = banner,
                                        ConnSettings =  new ConnectionSettings { PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())}
                                    },
                                new AutoCADButton
                                   {
                                        CommandName = ImportHood.CommandName,
                                        FeatureKey = ImportHood.FeatureInfo.Key,
                                        ButtonText = "Import Hood",
                                        ToolTip = $"Import {ManufacturerName} hood from file.",
                                        LongDescription = string.Empty,
                                        ClassName = typeof(ImportHood).FullName,
                                        Image = Properties.Resources.TH_insert16x16,
                                        LargeImage = Properties.Resources.TH_insert32x32,
                                        ToolTipImage = banner,
                                        ConnSettings =  new ConnectionSettings { PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())}
                                    },
                                        new AutoCADButton
                                   {
                                        CommandName = ExportHood.CommandName,
                                        FeatureKey = ExportHood.FeatureInfo.Key,
                                        ButtonText = "Export Hood",
                                        ToolTip = $"Export {ManufacturerName} hood from file.",
                                        LongDescription = string.Empty,
                                        ClassName = typeof(ExportHood).FullName,
                                        Image = Properties.Resources.TH_insert16x16,
                                        LargeImage = Properties.Resources.TH_insert32x32,
                                        ToolTipImage = banner,
                                        ConnSettings =  new ConnectionSettings { PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())}
                                    },                            }
            };
            // The settings are stored before ApplyFeatureInfosToButtons runs, because that method
            // reads AutoCADSettings.Buttons.
            AutoCADSettings = autocadUiSettings;
            ApplyFeatureInfosToButtons();
        }


        public void ApplyFeatureInfosToButtons()
        {
            // Collects the current static feature info of all three commands, so the outcome
            // follows whatever the FeatureInfo properties hold at call time, not only the values
            // set above.
            var featureInfos = new List<ConnectFeatureInfo>
            {
                ExportHood.FeatureInfo, ImportHood.FeatureInfo, Search.FeatureInfo
            };

            ButtonUtils.ApplyOnlyDataChanges(AutoCADSettings.Buttons, featureInfos);
        }
    }
}
