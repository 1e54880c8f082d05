/*
 * Builds the module's settings: base application settings first, then the Generic manufacturer,
 * versioned app name, storage key and the Mollier feature info, and finally a ribbon tab with one
 * Mollier button. The static Mollier.FeatureInfo links the command to its button. The button's
 * keys are read from it, and ApplyFeatureInfosToButtons copies it onto the button list.
 */
using DalneNex.Connect.AutoCAD.Generic.Commands;
using DalneNex.Connect.AutoCAD.Generic.Properties;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using System.Collections.Generic;
using System.Reflection;
using static DalneNex.Connect.Common.CommonSettings;

namespace DalneNex.Connect.AutoCAD.Generic.Settings
{
    // The module's own resources; 031's public DalneNex.Connect.AutoCAD.Resources would hide them here.
    using Resources = DalneNex.Connect.AutoCAD.Generic.Properties.Resources;

    public class AppSettings : ApplicationSettings
    {
        #region Overrides

        #region Initialize

        public override void Initialize(bool checkForUpdates, params object[] parameters)
        {
            InitializeAppSettings(checkForUpdates);
        }

        #endregion

        #endregion

        #region Public methods

        public void InitializeAppSettings(bool checkForUpdates)
        {
            // Runs before the assignments below, so for any property set in both places the value
            // assigned here wins.
            InitializeApplicationSettings(checkForUpdates);
            ManufacturerName = "Generic";
            // The same executing-assembly version number is used again for the button's
            // PluginVersion.
            AppName = "Generic BelviLix Connect " + GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly());
            AppType = ApplicationType.AutoCAD;

            XRecordKey = "BelviLixConnectGeneric";
            XRecordKeyManufacturerName = ManufacturerName;
            PlainUseSupported = true;

            ConnectFeatureInfo mollierFeatureInfo = new ConnectFeatureInfo
            {
                IsEnabled = false,
                IsVisible = true,
                IsEnabledByDefault = true,
                ModuleKey = "DalneNex",
                Key = "DalneNexGenericMollier",
                HelpKey = "DalneNexGenericMollierHelp",

                UseBelviLixDialogs = false,
                UseToken = false,

                CommandType = typeof(Mollier)
            };

            // Must be assigned before the button list is built, because the button reads
            // Mollier.FeatureInfo.Key three times; if it were still null there, those reads would
            // throw.
            Mollier.FeatureInfo = mollierFeatureInfo;

            var icon = Resources.BelviLix_Cloud;
            
            AutoCADSettings = new AutoCADUISettings
            {
                TabName = "BelviLix Connect",
                TabNames = new List<string> { "BelviLix Connect" },
                PanelName = "Generic",
                AssemblyName = Assembly.GetExecutingAssembly().Location,


                Buttons = new List<AutoCADButton>
                    {
                        new AutoCADButton
                        {
                            CommandName = Mollier.CommandName,
                            FeatureKey = Mollier.FeatureInfo.Key,
                            ButtonText = Resources.Mollier,
                            ToolTip = Resources.MollierTooltip,
                            LongDescription = string.Empty,
                            ClassName = typeof(Mollier).FullName,
                            ToolTipImage = icon,
                            Image = Resources.Mollier_16x16,
                            LargeImage = Resources.Mollier_32x32,
                            ConnSettings = new ConnectionSettings
                            {
                                PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly()),
                                LandingPageKey = Mollier.FeatureInfo.Key,
                                FeatureKey = Mollier.FeatureInfo.Key
                            }
                        },
                    }
            };

            // Runs last, once both AutoCADSettings and Mollier.FeatureInfo are set, since
            // ApplyFeatureInfosToButtons reads both.
            ApplyFeatureInfosToButtons();
        }

        /// <summary>
        /// Precondition: AutoCADSettings must already be built, so this is usable only after
        /// InitializeAppSettings; the list passed on always holds just the Mollier feature info.
        /// </summary>
        public void ApplyFeatureInfosToButtons()
        {
            List<ConnectFeatureInfo> featureInfos = new List<ConnectFeatureInfo>()
            {
                Mollier.FeatureInfo
            };

            ButtonUtils.ApplyOnlyDataChanges(AutoCADSettings.Buttons, featureInfos);
        }

        #endregion
    }
}
