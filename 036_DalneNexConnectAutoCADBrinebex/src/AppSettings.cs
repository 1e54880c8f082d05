/*
 * Configures the Brinebex plug-in: it fills in the identity fields inherited from
 * ApplicationSettings, builds one ConnectFeatureInfo per command and stores it in that command
 * type's static FeatureInfo, then lays out the AutoCAD ribbon buttons that read those infos back.
 * Initialize simply forwards to InitializeAppSettings, which runs the base initialization first
 * and finishes by calling ApplyFeatureInfosToButtons. The order matters: the feature infos must
 * exist before the buttons are built, and the buttons must exist before the infos are applied to
 * them.
 */
using DalneNex.Connect.AutoCAD.Brinebex.Properties;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using static DalneNex.Connect.Common.CommonSettings;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    // The module's own resources; 031's public DalneNex.Connect.AutoCAD.Resources would hide them here.
    using Resources = DalneNex.Connect.AutoCAD.Brinebex.Properties.Resources;

    /// <summary>
    /// These are the Brinebex plug-in settings: app identity, the per-command feature infos and the
    /// ribbon button layout.
    /// </summary>
    public class AppSettings : ApplicationSettings
    {
        #region Constructors

        public AppSettings() {}

        #endregion

        #region Methods

        /// <summary>
        /// The extra parameters are ignored; only the update-check flag is passed on.
        /// </summary>
        public override void Initialize(bool checkForUpdates, params object[] parameters)
        {
            InitializeAppSettings(checkForUpdates);
        }

        public void InitializeAppSettings(bool checkForUpdates)
        {
            // Runs first so that the values assigned below override whatever the shared base
            // initialization sets.
            InitializeApplicationSettings(checkForUpdates);
            ManufacturerName = "Brinebex";
            // Combines the app name constant with the executing assembly's version number, which
            // is the same version each button later stores in its ConnSettings.
            AppName = $@"{AppNames.Connect_Brinebex} {GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())}";
            AppType = ApplicationType.MagiCloud;
            // Key stored with data this plug-in writes into drawings; changing it would stop the
            // plug-in recognising data it wrote earlier under the old key.
            XRecordKey = "BelviLixConnectBrinebex";
            PlainUseSupported = false;

            // Every info starts disabled, hidden and off by default; ApplyFeatureInfosToButtons
            // later passes these infos to the buttons that share their keys.
            var insertUnitFeatureInfo = new ConnectFeatureInfo
            {
                IsEnabled = false,
                IsVisible = false,
                IsEnabledByDefault = false,
                Key = FeatureKeys.Brinebex_Insert_Unit,
                HelpKey = HelpKeys.Brinebex_Insert_Unit_Help,
                UseBelviLixDialogs = true,
                UseToken = true,
                CommandType = typeof(InsertUnit)
            };
            // Each command's info is stored statically on its command type before the ribbon is
            // built, because the button initializers below read FeatureInfo.Key from these same
            // statics.
            InsertUnit.FeatureInfo = insertUnitFeatureInfo;

            var editUnitFeatureInfo = new ConnectFeatureInfo
            {
                IsEnabled = false,
                IsVisible = false,
                IsEnabledByDefault = false,
                Key = FeatureKeys.Brinebex_Edit_Unit,
                HelpKey = HelpKeys.Brinebex_Edit_Unit_Help,
                UseBelviLixDialogs = true,
                UseToken = true,
                CommandType = typeof(EditUnit)
            };
            EditUnit.FeatureInfo = editUnitFeatureInfo;

            var viewUnitFeatureInfo = new ConnectFeatureInfo
            {
                IsEnabled = false,
                IsVisible = false,
                IsEnabledByDefault = false,
                Key = FeatureKeys.Brinebex_View_Unit,
                HelpKey = HelpKeys.Brinebex_View_Unit_Help,
                UseBelviLixDialogs = true,
                UseToken = true,
                CommandType = typeof(ViewUnit)
            };
            ViewUnit.FeatureInfo = viewUnitFeatureInfo;

            var addUnitTextFeatureInfo = new ConnectFeatureInfo
            {
                IsEnabled = false,
                IsVisible = false,
                IsEnabledByDefault = false,
                Key = FeatureKeys.Brinebex_Add_UnitText,
                HelpKey = HelpKeys.Brinebex_Add_UnitText_Help,
                UseBelviLixDialogs = true,
                UseToken = true,
                CommandType = typeof(AddUnitText)
            };
            AddUnitText.FeatureInfo = addUnitTextFeatureInfo;

            var bomFeatureInfo = new ConnectFeatureInfo
            {
                IsEnabled = false,
                IsVisible = false,
                IsEnabledByDefault = false,
                Key = FeatureKeys.Brinebex_BOM,
                HelpKey = HelpKeys.Brinebex_BOM_Help,
                UseBelviLixDialogs = true,
                UseToken = true,
                CommandType = typeof(BillOfMaterials)
            };
            BillOfMaterials.FeatureInfo = bomFeatureInfo;

            // A single icon is used as the tooltip image on every button; each button also gets
            // its own 16x16 and 32x32 images.
            var pluginIcon = Resources.Brinebex;

            // The panel is named after ManufacturerName, so it shows "Brinebex". AssemblyName is
            // the path of this DLL, and ClassName on each button is the full name of its command
            // type.
            AutoCADSettings = new AutoCADUISettings
            {
                TabName = Constants.TabName,
                TabNames = new List<string> { Constants.TabName },
                PanelName = ManufacturerName,
                AssemblyName = Assembly.GetExecutingAssembly().Location,
                Buttons = new List<AutoCADButton>()
                {
                    new AutoCADButton
                    {
                        // CommandName and the feature key come from the command type, so renaming
                        // a command in its class also renames the ribbon entry.
                        CommandName = InsertUnit.CommandName,
                        FeatureKey = InsertUnit.FeatureInfo.Key,
                        ButtonText = Resources.InsertUnit,
                        ToolTip = Resources.InsertUnitToolTip,
                        LongDescription = string.Empty,
                        ClassName = typeof(InsertUnit).FullName,
                        ToolTipImage = pluginIcon,
                        Image = Resources.Brinebex_InsertWall_16x16,
                        LargeImage = Resources.Brinebex_InsertWall_32x32,
                        ConnSettings = new ConnectionSettings
                        {
                            PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())
                        }
                    },
                    new AutoCADButton
                    {
                        CommandName = EditUnit.CommandName,
                        FeatureKey = EditUnit.FeatureInfo.Key,
                        ButtonText = Resources.EditUnit,
                        ToolTip = Resources.EditUnitToolTip,
                        LongDescription = string.Empty,
                        ClassName = typeof(EditUnit).FullName,
                        ToolTipImage = pluginIcon,
                        Image = Resources.Brinebex_EditUnit_16x16,
                        LargeImage = Resources.Brinebex_EditUnit_32x32,
                        ConnSettings = new ConnectionSettings
                        {
                            PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())
                        }
                    },
                    new AutoCADButton
                    {
                        CommandName = ViewUnit.CommandName,
                        FeatureKey = ViewUnit.FeatureInfo.Key,
                        ButtonText = Resources.ViewUnit,
                        ToolTip = Resources.ViewUnitToolTip,
                        LongDescription = string.Empty,
                        ClassName = typeof(ViewUnit).FullName,
                        ToolTipImage = pluginIcon,
                        Image = Resources.Brinebex_ViewUnit_16x16,
                        LargeImage = Resources.Brinebex_ViewUnit_32x32,
                        ConnSettings = new ConnectionSettings
                        {
                            PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())
                        }
                    },
                    new AutoCADButton
                    {
                        CommandName = AddUnitText.CommandName,
                        FeatureKey = AddUnitText.FeatureInfo.Key,
                        ButtonText = Resources.AddUnitText,
                        ToolTip = Resources.AddUnitTextToolTip,
                        LongDescription = string.Empty,
                        ClassName = typeof(AddUnitText).FullName,
                        ToolTipImage = pluginIcon,
                        Image = Resources.Brinebex_AddUnitText_16x16,
                        LargeImage = Resources.Brinebex_AddUnitText_32x32,
                        ConnSettings = new ConnectionSettings
                        {
                            PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())
                        }
                    },
                    new AutoCADButton
                    {
                        CommandName = AddUnitText.CommandName,
                        FeatureKey = AddUnitText.FeatureInfo.Key,
                        ButtonText = Resources.AddUnitText,
                        ToolTip = Resources.AddUnitTextToolTip,
                        LongDescription = string.Empty,
                        ClassName = typeof(AddUnitText).FullName,
                        ToolTipImage = pluginIcon,
                        Image = Resources.Brinebex_AddUnitText_16x16,
                        LargeImage = Resources.Brinebex_AddUnitText_32x32,
                        ConnSettings = new ConnectionSettings
                        {
                            PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())
                        }
                    },
                    new AutoCADButton
                    {
                        CommandName = BillOfMaterials.CommandName,
                        FeatureKey = BillOfMaterials.FeatureInfo.Key,
                        ButtonText = Resources.BOM,
                        ToolTip = Resources.BOMToolTip,
                        LongDescription = string.Empty,
                        ClassName = typeof(BillOfMaterials).FullName,
                        ToolTipImage = pluginIcon,
                        Image = Resources.Brinebex_BOM_16x16,
                        LargeImage = Resources.Brinebex_BOM_32x32,
                        ConnSettings = new ConnectionSettings
                        {
                            PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())
                        }
                    }
                }
            };

            // Called last because it works on AutoCADSettings.Buttons, which has only just been
            // assigned.
            ApplyFeatureInfosToButtons();
        }

        /// <summary>
        /// Collects the five static feature infos and passes them, together with the existing
        /// buttons, to ButtonUtils.ApplyOnlyDataChanges. It depends on AutoCADSettings and every
        /// command's FeatureInfo already being set by InitializeAppSettings.
        /// </summary>
        public void ApplyFeatureInfosToButtons()
        {
            // A new command needs its info added to this list as well as a button above. Otherwise
            // its button never receives its feature data.
            var infos = new List<ConnectFeatureInfo>
            {
                InsertUnit.FeatureInfo,
                EditUnit.FeatureInfo,
                ViewUnit.FeatureInfo,
                AddUnitText.FeatureInfo,
                BillOfMaterials.FeatureInfo
            };
            ButtonUtils.ApplyOnlyDataChanges(AutoCADSettings.Buttons, infos);
        }

        #endregion
    }
}
