/*
 * Registers an AutoCAD extension whose startup loads one AppSettings object and then builds a
 * BelviLix Connect ribbon tab from it. On load, GALSARENApp.Initialize calls InitializeOnStartup,
 * which fills the static AllSettings. Only on success does it call InitializeModuleUIOnStartup,
 * which hands AllSettings to the base class to create the UI. AppSettings.InitializeAppSettings
 * creates a ConnectFeatureInfo for each of seven commands and stores it in that command's static
 * FeatureInfo. It then builds one ribbon button per command from those infos and syncs the
 * buttons' state with them. The Reload button is hidden at first and is switched on or off later
 * through delegates that AppSettings hands to ReloadCommandLogic.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using DalneNex.Connect.AutoCAD.Welvidor.Commands;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Commands;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Enums;
using DalneNex.Connect.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

[assembly: ExtensionApplication(typeof(DalneNex.Connect.AutoCAD.Welvidor.GALSARENApp))]

namespace DalneNex.Connect.AutoCAD.Welvidor
{
    // The Welvidor command, not 031's namespace DalneNex.Connect.AutoCAD.Settings; the System exception.
    using Settings = DalneNex.Connect.AutoCAD.Welvidor.Commands.Settings;
    using Exception = System.Exception;

    /// <summary>
    /// Loaded by AutoCAD through the ExtensionApplication attribute above; the static members let
    /// AppSettings and other code reach the single loaded module.
    /// </summary>
    public class GALSARENApp : GALSARENAppBase, IConnectModule, IExtensionApplication
    {
        /// <summary>
        /// Set only by a successful InitializeOnStartup; until then it is null, and a failed
        /// startup leaves any earlier value in place.
        /// </summary>
        public static AppSettings AllSettings { get; private set; }

        /// <summary>
        /// ToggleReload in AppSettings reads this to refresh the ribbon, so the constructor must
        /// have run before the Reload button is toggled.
        /// </summary>
        internal static GALSARENApp Instance { get; private set; }
        /// <summary>
        /// Matches the ModuleKey given to every feature info in AppSettings.
        /// </summary>
        public override string Key { get; protected set; } = "DalneNex";

        public GALSARENApp()
        {
            Instance = this;
        }

        /// <summary>
        /// AutoCAD's IExtensionApplication entry point; the settings must load before the UI step
        /// because that step reads AllSettings.
        /// </summary>
        public void Initialize()
        {
            // When not standalone, nothing is loaded here; settings and UI then come only from a
            // direct call to the public overrides below.
            if (!IsStandalone)
            {
                return;
            }

            // The UI step is skipped when loading failed, which keeps it from running with
            // AllSettings unset.
            if (InitializeOnStartup())
            {
                InitializeModuleUIOnStartup();
            }
        }

        /// <summary>
        /// Returns false instead of throwing, so a failed load is reported through ErrorUtils and
        /// the caller can skip the UI.
        /// </summary>
        public override bool InitializeOnStartup(bool checkForUpdates = true)
        {
            try
            {
                // The AppSettings instance comes back through the out parameter and becomes the
                // shared AllSettings.
                LoadModule<AppSettings>(checkForUpdates, out var initializedSingleton);

                AllSettings = initializedSingleton;
            }
            catch (Exception e)
            {
                ErrorUtils.HandleError(e, ConnectErrorLevel.Error, ConnectErrorCode.CommandStartup, true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// With a null list the buttons keep the state that InitializeAppSettings gave them; a
        /// non-null list is applied before the base class builds the UI. AllSettings must already
        /// be set in both cases.
        /// </summary>
        public override bool InitializeModuleUIOnStartup(List<ConnectFeatureInfo> featureInfos = null)
        {
            if (featureInfos != null)
            {
                AllSettings.ApplyFeatureInfosToButtons(featureInfos);
            }
            return base.InitializeModuleUIOnStartup(AllSettings);
        }

        /// <summary>
        /// Feature data is updated first and copied onto the buttons second, so the UI refresh on
        /// the last line draws the new state; its result is returned.
        /// </summary>
        public override bool TryUpdateModuleFeaturesAndUI(List<ConnectFeatureInfo> featureInfos)
        {
            ApplyChanges(featureInfos);
            AllSettings.ApplyFeatureInfosToButtons(featureInfos);
            return TryUpdateModuleUI();
        }
    }

    /// <summary>
    /// Holds the application name, every command's feature info and the AutoCAD ribbon layout that
    /// the base classes use to build the UI.
    /// </summary>
    public class AppSettings : ApplicationSettings
    {
        /// <summary>
        /// Does no setup; all values are assigned in Initialize.
        /// </summary>
        public AppSettings()
        {
        }

        /// <summary>
        /// The extra parameters are ignored; only checkForUpdates is passed on.
        /// </summary>
        public override void Initialize(bool checkForUpdates, params object[] parameters)
        {
            InitializeAppSettings(checkForUpdates);
        }

        /// <summary>
        /// Application's basic information and setup is done here for easier shortcuts code management
        /// </summary>
        public void InitializeAppSettings(bool checkForUpdates)
        {
            // The base setup runs before the application properties below are assigned.
            base.InitializeApplicationSettings(checkForUpdates);

            // Application properties, need to set always
            AppName = $"BelviLix Connect {GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())}";
            AppType = CommonSettings.ApplicationType.Development;
            PlainUseSupported = false;

            // Initialize Commands and their FeatureInfos here
            // Commands also require an empty construtor for correct initialization
            var materialsLogoInfo = new ConnectFeatureInfo
            {
                // Optional properties to set for correct functionality
                IsEnabled = false, // false because there is no command to run
                IsVisible = false, // false because there is no command to run
                IsEnabledByDefault = false,
                ModuleKey = "DalneNex",
                Key = "DalneNexLogo",
                HelpKey = "DalneNexHelp",
                // Optional properties to be customized as needed
                UseBelviLixDialogs = false,
                UseToken = false,
                CommandType = typeof(DalneNexLogo)
            };
            // The buttons built further down read FeatureInfo.Key from each command, so every
            // FeatureInfo assignment has to come before the AutoCADSettings block.
            DalneNexLogo.FeatureInfo = materialsLogoInfo; // Must be set

            // Starts hidden and disabled but with IsEnabledByDefault true; ToggleReload later sets
            // IsEnabled and IsVisible together.
            var reloadInfo = new ConnectFeatureInfo
            {
                // Optional properties to set for correct functionality
                IsEnabled = false, // false because it is made visible when DalneNex data is received and being able to be shown in the MAGIPlorer
                IsVisible = false, // false because it is made visible when DalneNex data is received and being able to be shown in the MAGIPlorer
                IsEnabledByDefault = true,
                ModuleKey = "DalneNex",
                Key = "DalneNexReload",
                HelpKey = "DalneNexReloadHelp",
                // Optional properties to be customized as needed
                UseBelviLixDialogs = false,
                UseToken = false,
                CommandType = typeof(Reload)
            };
            Reload.FeatureInfo = reloadInfo; // Must be set

            // Both delegates are bound to this AppSettings instance, so ReloadCommandLogic can
            // show, hide or query the Reload button without a reference to this class.
            ReloadCommandLogic.ToggleReloadButton = ToggleReload;
            ReloadCommandLogic.IsReloadEnabledAndVisible = IsReloadEnabledAndVisible;

            // Search alone sets the two dataset-stream flags and uses the BelviLix dialogs.
            var searchInfo = new ConnectFeatureInfo
            {
                // Optional properties to set for correct functionality
                IsEnabled = false,
                IsVisible = false, // false because it is made visible when DalneNex data is received and being able to be shown in the MAGIPlorer
                IsEnabledByDefault = true,
                ModuleKey = "DalneNex",
                Key = "DalneNexSearch",
                HelpKey = "DalneNexSearchHelp",
                // Optional properties to be customized as needed
                UseBelviLixDialogs = true,
                UseToken = false,
                CommandType = typeof(Search),
                ShouldGetDatasetStream = true, 
                ShouldInitDatasetMetaImmediatelyAfterReceivingStream = true 
            };
            Search.FeatureInfo = searchInfo; // Must be set

            // About, Help, Contact and Settings share the FeatureStackKey "Basic"; the logo,
            // Reload and Search have none.
            var aboutInfo = new ConnectFeatureInfo
            {
                // Optional properties to set for correct functionality
                IsEnabled = true,
                IsVisible = true,
                IsEnabledByDefault = true,
                ModuleKey = "DalneNex",
                Key = "DalneNexAbout",
                HelpKey = "DalneNexAboutHelp",
                FeatureStackKey = "Basic",
                // Optional properties to be customized as needed
                UseBelviLixDialogs = false,
                UseToken = false,
                CommandType = typeof(About)
            };
            About.FeatureInfo = aboutInfo; // Must be set


            // This key "DalneNexHelp" is also the HelpKey of the logo feature.
            var helpInfo = new ConnectFeatureInfo
            {
                // Optional properties to set for correct functionality
                IsEnabled = true,
                IsVisible = true,
                IsEnabledByDefault = true,
                ModuleKey = "DalneNex",
                Key = "DalneNexHelp",
                HelpKey = "DalneNexHelp",
                FeatureStackKey = "Basic",
                // Optional properties to be customized as needed
                UseBelviLixDialogs = false,
                UseToken = false,
                CommandType = typeof(Help)
            };
            Help.FeatureInfo = helpInfo; // Must be set

            var contactInfo = new ConnectFeatureInfo
            {
                // Optional properties to set for correct functionality
                IsEnabled = true,
                IsVisible = true,
                IsEnabledByDefault = true,
                ModuleKey = "DalneNex",
                Key = "DalneNexContact",
                HelpKey = "DalneNexContactHelp",
                FeatureStackKey = "Basic",
                // Optional properties to be customized as needed
                UseBelviLixDialogs = false,
                UseToken = false,
                CommandType = typeof(Contact)
            };
            Contact.FeatureInfo = contactInfo; // Must be set

            // Its Key has a "Beta" suffix that its HelpKey lacks; the button below uses Key, so
            // lookups must use that form.
            var settingsInfo = new ConnectFeatureInfo
            {
                // Optional properties to set for correct functionality
                IsEnabled = false,
                IsVisible = false,
                IsEnabledByDefault = false,
                ModuleKey = "DalneNex",
                Key = "DalneNexSettingsBeta",
                HelpKey = "DalneNexSettingsHelp",
                FeatureStackKey = "Basic",
                // Optional properties to be customized as needed
                UseBelviLixDialogs = false,
                UseToken = false,
                CommandType = typeof(Settings)
            };
            Settings.FeatureInfo = settingsInfo; // Must be set


            // Initialize UI here
            var materialUIImage = Properties.Resources.BelviLix_Cloud;

            // Each call builds a new settings object, so calling InitializeAppSettings again
            // replaces every earlier button.
            AutoCADSettings = new AutoCADUISettings
            {
                TabName = "BelviLix Connect",
                TabNames = new List<string> { "BelviLix Connect" },
                PanelName = "BelviLix Connect",
                AssemblyName = Assembly.GetExecutingAssembly().Location,
                Buttons = new List<AutoCADButton> {
                    new AutoCADButton
                    {
                        // The logo button reuses the Search icons. The Search button further down
                        // is the only one whose ConnectionSettings set just the plugin version,
                        // with no LandingPageKey or FeatureKey.
                        CommandName = DalneNexLogo.CommandName,
                        FeatureKey = DalneNexLogo.FeatureInfo.Key,
                        ButtonText = "GALSAREN Logo",
                        ToolTip = "BelviLix Cloud logo, does nothing",
                        LongDescription = string.Empty,
                        ClassName = typeof(DalneNexLogo).FullName,
                        ToolTipImage = materialUIImage,
                        Image = Properties.Resources.Search_16x16,
                        LargeImage = Properties.Resources.Search_32x32,
                        ConnSettings = new ConnectionSettings
                        {
                            PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly()),
                            LandingPageKey = DalneNexLogo.FeatureInfo.Key,
                            FeatureKey = DalneNexLogo.FeatureInfo.Key,
                        }
                    },
                    new AutoCADButton
                    {
                        CommandName = Reload.CommandName,
                        FeatureKey = Reload.FeatureInfo.Key,
                        ButtonText = Resources.Reload,
                        ToolTip = Resources.ReloadTooltip,
                        LongDescription = string.Empty,
                        ClassName = typeof(Reload).FullName,
                        ToolTipImage = materialUIImage,
                        Image = Properties.Resources.Reload_16x16,
                        LargeImage = Properties.Resources.Reload_32x32,
                        ConnSettings = new ConnectionSettings
                        {
                            PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly()),
                            LandingPageKey = Reload.FeatureInfo.Key,
                            FeatureKey = Reload.FeatureInfo.Key,
                        }
                    },
                    new AutoCADButton {
                        CommandName = Search.CommandName,
                        FeatureKey = Search.FeatureInfo.Key,
                        ButtonText = Resources.GenericSearch,
                        ToolTip = Resources.GenericSearchToolTip,
                        LongDescription = Resources.GenericSearchLongDescription,
                        ClassName = typeof(Search).FullName,
                        ToolTipImage = materialUIImage,
                        Image = Properties.Resources.Search_16x16,
                        LargeImage = Properties.Resources.Search_32x32,
                        ConnSettings = new ConnectionSettings
                        {
                            PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())
                        }
                    },
                    new AutoCADButton {
                        CommandName = About.CommandName,
                        FeatureKey = About.FeatureInfo.Key,
                        ButtonText = Resources.AboutApp,
                        ToolTip = Resources.AboutAppTooltip,
                        LongDescription = string.Empty,
                        ClassName = typeof(About).FullName,
                        ToolTipImage = materialUIImage,
                        Image = Properties.Resources.About_16x16,
                        LargeImage = Properties.Resources.About_16x16,
                        ConnSettings = new ConnectionSettings
                        {
                            PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly()),
                            LandingPageKey = About.FeatureInfo.Key,
                            FeatureKey = About.FeatureInfo.Key,
                        }
                    },
                    new AutoCADButton {
                        CommandName = Help.CommandName,
                        FeatureKey = Help.FeatureInfo.Key,
                        ButtonText = Resources.OnlineHelp,
                        ToolTip = Resources.OnlineHelpTooltip,
                        LongDescription = string.Empty,
                        ClassName = typeof(Help).FullName,
                        ToolTipImage = materialUIImage,
                        Image = Properties.Resources.OnlineHelp_16x16,
                        LargeImage = Properties.Resources.OnlineHelp_16x16,
                        ConnSettings = new ConnectionSettings
                        {
                            PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly()),
                            LandingPageKey = Help.FeatureInfo.Key,
                            FeatureKey = Help.FeatureInfo.Key,
                        }
                    },
                    new AutoCADButton
                    {
                        CommandName = Contact.CommandName,
                        FeatureKey = Contact.FeatureInfo.Key,
                        ButtonText = Resources.Contact,
                        ToolTip = Resources.ContactTooltip,
                        LongDescription = string.Empty,
                        ClassName = typeof(Contact).FullName,
                        ToolTipImage = materialUIImage,
                        Image = Properties.Resources.Contact_16x16,
                        LargeImage = Properties.Resources.Contact_16x16,
                        ConnSettings = new ConnectionSettings
                        {
                            PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly()),
                            LandingPageKey = Contact.FeatureInfo.Key,
                            FeatureKey = Contact.FeatureInfo.Key,
                        }
                    },
                    new AutoCADButton
                    {
                        CommandName = Settings.CommandName,
                        FeatureKey = Settings.FeatureInfo.Key,
                        ButtonText = Resources.Settings,
                        ToolTip = Resources.SettingsTooltip,
                        LongDescription = string.Empty,
                        ClassName = typeof(Settings).FullName,
                        ToolTipImage = materialUIImage,
                        Image = Properties.Resources.Settings_16x16,
                        LargeImage = Properties.Resources.Settings_16x16,
                        ConnSettings = new ConnectionSettings
                        {
                            PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly()),
                            LandingPageKey = Settings.FeatureInfo.Key,
                            FeatureKey = Settings.FeatureInfo.Key,
                        }
                    }
                }
            };

            // Copies the enabled and visible flags just set in the seven feature infos onto the
            // matching buttons; it needs the AutoCADSettings built above.
            ApplyFeatureInfosToButtons();
        }

        /// <summary>
        /// Example: ToggleReload(true) makes both flags true, so IsReloadEnabledAndVisible returns
        /// true; ToggleReload(false) sets both back to false.
        /// </summary>
        private void ToggleReload(bool enabledAndVisible)
        {
            // Both flags are set together, so IsReloadEnabledAndVisible always matches the last
            // toggle.
            Reload.FeatureInfo.IsEnabled = enabledAndVisible;
            Reload.FeatureInfo.IsVisible = enabledAndVisible;
            // The button is matched by the name derived from the Reload feature key. If the
            // settings, the button list or the button is missing, the flags are still changed but
            // no button is updated.
            var reloadButton = AutoCADSettings?.Buttons?.FirstOrDefault(b => b.ButtonName == ButtonUtils.FeatureKeyToButtonName(Reload.FeatureInfo.Key));
            if (reloadButton != null)
            {
                ButtonUtils.ApplyOnlyDataChanges(reloadButton, Reload.FeatureInfo);
                // This relies on GALSARENApp.Instance, which the GALSARENApp constructor sets. The refresh
                // only happens when the reload button was found.
                GALSARENApp.Instance.TryUpdateModuleUI();
            }
        }

        /// <summary>
        /// True only when both flags are set; after a toggle they always agree.
        /// </summary>
        private bool IsReloadEnabledAndVisible()
        {
            return Reload.FeatureInfo.IsEnabled && Reload.FeatureInfo.IsVisible;
        }

        /// <summary>
        /// Gathers the static FeatureInfo of each of the seven commands, so every one must be
        /// assigned before this runs.
        /// </summary>
        public void ApplyFeatureInfosToButtons()
        {
            List<ConnectFeatureInfo> featureInfos = new List<ConnectFeatureInfo>()
            {
                DalneNexLogo.FeatureInfo,
                Reload.FeatureInfo,
                Search.FeatureInfo,
                About.FeatureInfo,
                Help.FeatureInfo,
                Contact.FeatureInfo,
                Settings.FeatureInfo
            };
            // Needs AutoCADSettings and its Buttons list; it therefore runs at the end of
            // InitializeAppSettings and must not be called before it.
            ButtonUtils.ApplyOnlyDataChanges(AutoCADSettings.Buttons, featureInfos);
        }
    }
}
