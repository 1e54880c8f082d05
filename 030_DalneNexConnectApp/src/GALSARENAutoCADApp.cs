/*
 * Acts as the AutoCAD extension entry point. AutoCAD calls Initialize on load, which sets up the
 * controller runtime and builds settings under the language culture. It then initializes the
 * config manager, optionally starts an update check, creates every feature module and finally the
 * UI manager that drives their ribbon UI. Only one instance may exist, and the constructor
 * publishes it through the static Instance that the UI manager and the reload command read.
 * ConfigManager.IsInsideConnectCode stays true only while Initialize runs. After startup, ribbon
 * ItemInitialized events trigger UI refreshes behind a reentrancy flag until Terminate
 * unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalneNex.Connect.App.Managers.UI;
using DalneNex.Connect.App.Settings;
using DalneNex.Connect.AutoCAD;
using DalneNex.Connect.AutoCAD.FenmeRen;
using DalneNex.Connect.AutoCAD.Bratevel;
using DalneNex.Connect.AutoCAD.Zalvevel;
using DalneNex.Connect.AutoCAD.SymeRel;
using DalneNex.Connect.AutoCAD.Caldalix;
using DalneNex.Connect.AutoCAD.Generic;
using DalneNex.Connect.AutoCAD.ManufacturerTemplate;
using DalneNex.Connect.AutoCAD.TalleLor;
using DalneNex.Connect.AutoCAD.Welvidor;
using DalneNex.Connect.AutoCAD.Dalnebex;
using DalneNex.Connect.AutoCAD.Brinebex;
using DalneNex.Connect.AutoCAD.Bratano;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.AutoCAD.Evsario;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Enums;
using DalneNex.Connect.Common.FeatureHub;
using DalneNex.Connect.Common.Interfaces;
using DalneNex.Connect.Common.Utils;
using BelviLix.Plugins.CAD.Utils;
using RenriRix;
using RenriRix.Data;
using RenriRix.Data.Config;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using Exception = System.Exception;
using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;
using BelviLix.AutoDesign.Common.Utils;

namespace DalneNex.Connect.App
{
    public sealed class GALSARENAutoCADApp : GALSARENPlatformAppBase, IExtensionApplication
    {
        /// <summary>
        /// Reentrancy guard: true while the event handler runs TryUpdateUI, so an ItemInitialized
        /// raised during that update returns at once instead of starting a nested update.
        /// </summary>
        private bool handlingItemInitializedEvent;
        /// <summary>
        /// Filled by LoadAppModules in initializer order before AutoCADUIManager is built, and the
        /// same list object is handed to it.
        /// </summary>
        private List<IConnectModule> Apps { get; } = new List<IConnectModule>();
        protected override ConfigParameter ConfigParameter { get => AutoCADAppSettings.ConfigParameter; }
        protected override CommonSettings AllCommonSettings => AllSettings;
        /// <summary>
        /// Hides the base AllSettings with the AutoCAD-specific type, and AllCommonSettings hands
        /// it back to the base; it stays null until Initialize creates it.
        /// </summary>
        public new AutoCADAppSettings AllSettings { get; private set; }
        public static GALSARENAutoCADApp Instance { get; private set; }

        public GALSARENAutoCADApp()
        {
            // A second construction throws here and leaves the first object as Instance.
            if (Instance != null)
            {
                throw new ApplicationException("Attempting to create second instance of the application!");
            }

            Instance = this;
        }

        #region IExtensionApplication implementation

        public void Initialize()
        {
            try
            {
                ConfigManager.IsInsideConnectCode = true;
                ErrorUtils.LogMessage($"Initialize for {AssemblyUtils.GetApplicationTitle()}");
                InitTimer.Start();

                InitializeControllerRuntime();

                // Everything in this block runs inside a CultureSettings scope for the language
                // from MCUtils.GetLanguage, which is disposed when the block ends.
                using (new CultureSettings(MCUtils.GetLanguage()))
                {
                    AllSettings = new AutoCADAppSettings();
                    // Stores the AutoCAD release year as text, not the internal major version used
                    // in InitializeControllerRuntime.
                    versionNumber = ACADUtils.GetAutoCADYear().ToString();
                    InitializeAboutBox();

                    ConfigManager.DialogTitle = AllSettings.AppName;
                    TryInitializeConfigManager(LoadUIOnIdle);

                    if (AllSettings.CheckForUpdates)
                    {
                        // The returned task is not awaited, so Initialize continues while the
                        // update check runs.
                        AllSettings.PluginUpdater.TryCheckForUpdateAsync();
                    }

                    LoadModulesAndFeatures();
                }

                // Subscribed only after modules and UIManager exist, so the handler never sees a
                // null UIManager; any earlier exception skips this line and the handler is never
                // attached.
                ComponentManager.ItemInitialized += ComponentManagerItemInitialized;
                InitTimer.Stop();
                ErrorUtils.LogMessage($"Connect initialized in time {InitTimer.Elapsed}.");
            }
            catch (Exception e)
            {
                // Errors are reported rather than rethrown, so AutoCAD keeps loading even if
                // startup fails part way.
                ErrorUtils.HandleError(e, needsUserLogInReport: true);
            }
            finally
            {
                // Reset in finally so the flag is cleared on both success and failure.
                ConfigManager.IsInsideConnectCode = false;
            }
        }

        /// <summary>
        /// Builds the runtime info from the three report getters, each of which may return null on
        /// failure, and hands it to ConfigManager before any settings are created.
        /// </summary>
        private void InitializeControllerRuntime()
        {
            var controllerRuntimeInfo = new ControllerRuntimeInfo
            {
                TempDirName = $"BelviLix Connect for AutoCAD {AssemblyUtils.GetVersionStr()}",
                DialogTitle = $"BelviLix Connect {AssemblyUtils.GetVersionStr()}",
                EOWPNamePrefix = "mcca",
                Application = AutoCADAppSettings.TryGetApplicationInfoForReport(),
                BelviLix = AutoCADAppSettings.TryGetBelviLixInfoForReport(),
                Platform = AutoCADAppSettings.TryGetPlatformInfoForReport()
            };

            if (controllerRuntimeInfo.Platform?.Version != null && controllerRuntimeInfo.Platform.Version.Major >= 100)
            {
                // 2025 is known for breaking this naming convention so only allow the max amount (29) characters for Name in manifest resource of CUI file
                var majorVersion = controllerRuntimeInfo.Platform.Version.Major.ToString();
                // Appends the last two digits of the major version, e.g. Major 125 gives "125",
                // then "25", so the prefix becomes "mcca25"; versions below 100 keep "mcca"
                // unchanged.
                controllerRuntimeInfo.EOWPNamePrefix += majorVersion.Substring(majorVersion.Length - 2, 2);
            }
            
            ConfigManager.InitializeRuntime(controllerRuntimeInfo);
        }

        public void Terminate()
        {
            // unsubscribe from the event
            ComponentManager.ItemInitialized -= ComponentManagerItemInitialized;
        }

        /// <summary>
        /// Refreshes the UI when AutoCAD initializes ribbon items, so the tab can be rebuilt after
        /// the ribbon appears or is reset.
        /// </summary>
        private void ComponentManagerItemInitialized(object sender, RibbonItemEventArgs args)
        {
            try
            {
                // ItemInitialized event getting fired quite often so handling is limited to AutoCAD ribbon event args only and when current UI is not initialized or visible. Otherwise ribbon tab switching becomes sluggish
                if ((!GALSARENAppBase.ContainsMagiCloudOrBelviLixCloudOrBelviLixConnect(args) && UIManager.IsRibbonTabLoadedAndVisible())
                    || handlingItemInitializedEvent)
                {
                    // Example: an unrelated ribbon item while the tab is loaded and visible
                    // returns here, while an unrelated item with the tab hidden still refreshes; a
                    // call made during a refresh always returns.
                    return;
                }

                try
                {
                    handlingItemInitializedEvent = true;

                    // The ribbon can still be null when the event arrives, and then nothing is
                    // updated.
                    if (ComponentManager.Ribbon != null)
                    {
                        UIManager.TryUpdateUI();
                    }
                }
                finally
                {
                    // Cleared in finally even if TryUpdateUI throws; otherwise every later event
                    // would be ignored.
                    handlingItemInitializedEvent = false;
                }
            }
            catch (Exception ex)
            {
                ErrorUtils.HandleError(ex, true);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// With LoadUIOnIdle set, modules get a null feature list and features are applied later by
        /// UpdateConfigAndUIAsync; otherwise feature infos are fetched synchronously before the
        /// modules start.
        /// </summary>
        private void LoadModulesAndFeatures()
        {
            List<ConnectFeatureInfo> featureInfos = null;

            if (!LoadUIOnIdle)
            {
                featureInfos = ConfigManager.Feature.GetFeatures<ConnectFeatureInfo>();
            }

            LoadAppModules(featureInfos);

            // Created after LoadAppModules so the manager receives the filled Apps list.
            UIManager = new AutoCADUIManager(Apps);

            if (LoadUIOnIdle)
            {
                UpdateConfigAndUIAsync(true);
            }
        }

        protected override void InitializeFeatureHub() => InitializeFeatureHub("FeatureInfo", typeof(IConnectFeature));

        private void LoadAppModules(List<ConnectFeatureInfo> featureInfos)
        {
            // List order sets both the initialization order and the order of modules in Apps,
            // which later UI updates iterate.
            var appModuleInitializers = new List<Func<List<ConnectFeatureInfo>, IConnectModule>>
            {
                fi => TryInitializeWelvidorAppModule(fi),

                fi => TryInitializeGenericAppModule(fi),
                fi => TryInitializeTalleLorAppModule(fi),

                fi => TryInitializeDalnebexAppModule(fi),
                fi => TryInitializeEvsarioAppModule(fi),
                fi => TryInitializeBratanoAppModule(fi),
                fi => TryInitializeSymeRelAppModule(fi),
                fi => TryInitializeBrinebexAppModule(fi),
                fi => TryInitializeZalvevelAppModule(fi),
                fi => TryInitializeFenmeRenAppModule(fi),
                fi => TryInitializeCaldalixAppModule(fi),
                fi => TryInitializeBratevelAppModule(fi),

                fi => TryInitializeManufacturerTemplateAppModule(fi)
            };

            foreach (var initializeModule in appModuleInitializers)
            {
                try
                {
                    // A null result means TryInitializeAppModule caught an error, and that module
                    // is left out of Apps.
                    var module = initializeModule(featureInfos);

                    if (module != null)
                        Apps.Add(module);
                }
                catch (Exception e)
                {
                    // Catches what TryInitializeAppModule cannot, such as a module constructor
                    // throwing while its argument is evaluated, so the remaining modules still
                    // load.
                    ErrorUtils.LogMessage(e.ToString(), ConnectErrorLevel.Error);
                }
            }

            // Runs once, after all modules have been tried, followed by the feature hub setup.
            TryInitReloadButtonLinks();
            InitializeFeatureHub();
        }

        /// <summary>
        /// Each of these wrappers constructs a fresh module and passes it on; the constructor runs
        /// before TryInitializeAppModule's try block, so its exceptions surface in LoadAppModules.
        /// </summary>
        private IConnectModule TryInitializeWelvidorAppModule(List<ConnectFeatureInfo> featureInfos)
        {
            return TryInitializeAppModule(new AutoCAD.Welvidor.GALSARENApp(), featureInfos);
        }

        private IConnectModule TryInitializeManufacturerTemplateAppModule(List<ConnectFeatureInfo> featureInfos)
        {
            return TryInitializeAppModule(new AutoCAD.ManufacturerTemplate.GALSARENApp(), featureInfos);
        }

        private IConnectModule TryInitializeCaldalixAppModule(List<ConnectFeatureInfo> featureInfos)
        {
            return TryInitializeAppModule(new AutoCAD.Caldalix.GALSARENApp(), featureInfos);
        }

        private IConnectModule TryInitializeBratevelAppModule(List<ConnectFeatureInfo> featureInfos)
        {
            return TryInitializeAppModule(new AutoCAD.Bratevel.GALSARENApp(), featureInfos);
        }

        private IConnectModule TryInitializeTalleLorAppModule(List<ConnectFeatureInfo> featureInfos)
        {
            return TryInitializeAppModule(new AutoCAD.TalleLor.GALSARENApp(), featureInfos);
        }

        private IConnectModule TryInitializeGenericAppModule(List<ConnectFeatureInfo> featureInfos)
        {
            return TryInitializeAppModule(new AutoCAD.Generic.GALSARENApp(), featureInfos);
        }

        private IConnectModule TryInitializeDalnebexAppModule(List<ConnectFeatureInfo> featureInfos)
        {
            return TryInitializeAppModule(new AutoCAD.Dalnebex.GALSARENApp(), featureInfos);
        }

        private IConnectModule TryInitializeEvsarioAppModule(List<ConnectFeatureInfo> featureInfos)
        {
            return TryInitializeAppModule(new AutoCAD.Evsario.GALSARENApp(), featureInfos);
        }

        private IConnectModule TryInitializeBratanoAppModule(List<ConnectFeatureInfo> featureInfos)
        {
            return TryInitializeAppModule(new AutoCAD.Bratano.GALSARENApp(), featureInfos);
        }

        private IConnectModule TryInitializeBrinebexAppModule(List<ConnectFeatureInfo> featureInfos)
        {
            return TryInitializeAppModule(new AutoCAD.Brinebex.GALSARENApp(), featureInfos);
        }

        private IConnectModule TryInitializeSymeRelAppModule(List<ConnectFeatureInfo> featureInfos)
        {
            return TryInitializeAppModule(new AutoCAD.SymeRel.GALSARENApp(), featureInfos);
        }

        private IConnectModule TryInitializeZalvevelAppModule(List<ConnectFeatureInfo> featureInfos)
        {
            return TryInitializeAppModule(new AutoCAD.Zalvevel.GALSARENApp(), featureInfos);
        }

        private IConnectModule TryInitializeFenmeRenAppModule(List<ConnectFeatureInfo> featureInfos)
        {
            return TryInitializeAppModule(new AutoCAD.FenmeRen.GALSARENApp(), featureInfos);
        }

        /// <summary>
        /// Gives each module only the feature infos whose ModuleKey matches its Key, e.g. infos
        /// keyed A, B, A given to a module with key A keep the two A entries; a null list stays
        /// null. The module is returned even when InitializeOnStartup returns false, so it still
        /// joins Apps, just without startup UI.
        /// </summary>
        public IConnectModule TryInitializeAppModule(GALSARENAppBase appModule, List<ConnectFeatureInfo> featureInfos)
        {
            try
            {
                if (appModule == null) return null;

                featureInfos = featureInfos?.Where(f => f.ModuleKey == appModule.Key).ToList();

                if (appModule.InitializeOnStartup(false))
                {
                    appModule.InitializeModuleUIOnStartup(featureInfos);
                }

                return appModule;
            }
            catch (Exception e)
            {
                // Errors are handled here and null is returned, so a failing module is simply
                // skipped by the caller.
                ErrorUtils.HandleError(e, true);
            }

            return null;
        }

        /// <summary>
        /// The type must implement both IConnectModule and IExtensionApplication and derive from
        /// GALSARENAppBase, otherwise null is returned. An unknown type name throws, because
        /// throwOnError is true, and ends up as a warning with a null result. Here the result of
        /// InitializeOnStartup is ignored and no module UI is initialized.
        /// </summary>
        public Tuple<IConnectModule, IExtensionApplication> TryLoadAppModule(string appModuleClassFullName)
        {
            try
            {
                // Activator.CreateInstance also throws when the type has no public parameterless
                // constructor, which lands in the catch below.
                var instance = Activator.CreateInstance(Type.GetType(appModuleClassFullName, true));
                var moduleAndExtApp = new Tuple<IConnectModule, IExtensionApplication>(instance as IConnectModule, instance as IExtensionApplication);

                if (moduleAndExtApp.Item1 == null || moduleAndExtApp.Item2 == null)
                {
                    return null;
                }

                if (moduleAndExtApp.Item1 is GALSARENAppBase appModule)
                {
                    appModule.InitializeOnStartup(false);
                }
                else
                {
                    return null;
                }

                return moduleAndExtApp;
            }
            catch (Exception e)
            {
                ErrorUtils.HandleError(e, ConnectErrorLevel.Warning, ConnectErrorCode.ModuleLoadFailed, true);
                return null;
            }
        }

        #endregion

        #region Commands

        // called if there is changes in CUI -> cui startup will not update properly if any component is not loaded before it
        // so this command can be used to load that cui after it
        [CommandMethod("GALSARENAppReloadCUI")]
        public static void LoadCui()
        {
            // Relies on Instance and its UIManager already being set, which happens only after the
            // constructor and LoadModulesAndFeatures have run.
            Instance.UIManager.TryUpdateUI();
        }

        #endregion //Commands
    }
}
