/*
 * Fills the FenmeRen settings: identity values, three disabled and hidden feature infos, and a
 * ribbon definition with one button per insert command. InitializeAppSettings works in a fixed
 * order. The base settings come first, then the feature infos are assigned to the command statics,
 * then the buttons are built from those statics, and finally ApplyFeatureInfosToButtons copies the
 * feature infos onto the finished button list. Building the buttons reads each FeatureInfo.Key, so
 * the static assignments must come before the button list.
 */
using DalneNex.Connect.AutoCAD.FenmeRen.Commands;
using DalneNex.Connect.AutoCAD.FenmeRen.Properties;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using System.Collections.Generic;
using System.Reflection;

namespace DalneNex.Connect.AutoCAD.FenmeRen.Settings
{
    // The module's own resources; 031's public DalneNex.Connect.AutoCAD.Resources would hide them here.
    using Resources = DalneNex.Connect.AutoCAD.FenmeRen.Properties.Resources;

    /// <summary>
    /// Builds the FenmeRen ribbon panel and assigns each command's static FeatureInfo. The command
    /// constructors and ApplyFeatureInfosToButtons read those statics, so this must run before
    /// either.
    /// </summary>
    public class AppSettings : ApplicationSettings
    {
        /// <summary>
        /// Forwards only checkForUpdates; any extra parameters are ignored.
        /// </summary>
        public override void Initialize(bool checkForUpdates, params object[] parameters)
        {
            InitializeAppSettings(checkForUpdates);
        }

        public void InitializeAppSettings(bool checkForUpdates)
        {
            // Runs first, so any value it gives the properties assigned below is replaced by them.
            InitializeApplicationSettings(checkForUpdates);
            ManufacturerName = "FenmeRen";
            // The assembly version is part of AppName, and the commands pass AppName to
            // XDataUtils.SetXrecord, so that name changes from one plugin version to the next.
            AppName = $"FenmeRen BelviLix Connect {GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())}";
            AppType = CommonSettings.ApplicationType.FenmeRen;
            XRecordKey = "BelviLixConnectFenmeRen";
            // The key reuses ManufacturerName, so the xrecord written on inserted parts has
            // "FenmeRen" as both its key and its value.
            XRecordKeyManufacturerName = ManufacturerName;
            PlainUseSupported = false;

            #region Feature infos
            // Each feature starts disabled, hidden and not enabled by default. Its Key reappears
            // as the matching button's FeatureKey, and CommandType names the command class it
            // belongs to.
            var insertGrilleFeatureInfo = new ConnectFeatureInfo()
            {
                IsEnabled = false,
                IsVisible = false,
                IsEnabledByDefault = false,
                Key = "FenmeRenMCSTInsertGrille",
                HelpKey = "FenmeRenMCSTInsertGrilleHelp",
                UseBelviLixDialogs = false,
                UseToken = true,
                CommandType = typeof(InsertGrille)
            };

            // Must come before the button list below reads InsertGrille.FeatureInfo.Key; on a
            // first run the static would otherwise still be null there and throw.
            InsertGrille.FeatureInfo = insertGrilleFeatureInfo;

            var insertRoofCowlFeatureInfo = new ConnectFeatureInfo()
            {
                IsEnabled = false,
                IsVisible = false,
                IsEnabledByDefault = false,
                Key = "FenmeRenMCSTInsertRoofCowl",
                HelpKey = "FenmeRenMCSTInsertRoofCowlHelp",
                UseBelviLixDialogs = false,
                UseToken = true,
                CommandType = typeof(InsertRoofCowl)
            };

            // Same ordering rule: the roof cowl button reads this Key.
            InsertRoofCowl.FeatureInfo = insertRoofCowlFeatureInfo;

            var insertWallCoverFeatureInfo = new ConnectFeatureInfo()
            {
                IsEnabled = false,
                IsVisible = false,
                IsEnabledByDefault = false,
                Key = "FenmeRenMCSTInsertWallCover",
                HelpKey = "FenmeRenMCSTInsertWallCoverHelp",
                UseBelviLixDialogs = false,
                UseToken = true,
                CommandType = typeof(InsertWallCover)
            };

            // Same ordering rule for the wall cover button.
            InsertWallCover.FeatureInfo = insertWallCoverFeatureInfo;
            #endregion

            // Fetched once and shared by all three buttons as their tooltip image.
            var toolTipImage = Resources.logo_mcst_fenmeren;
            // AutoCADSettings is replaced as a whole, so calling this again discards any earlier
            // button list and its state.
            AutoCADSettings = new AutoCADUISettings
            {
                TabName = "BelviLix Connect",
                TabNames = new List<string>() { "BelviLix Connect" },
                PanelName = "ABC Vent",
                AssemblyName = Assembly.GetExecutingAssembly().Location,
                Buttons = new System.Collections.Generic.List<AutoCADButton>()
                {
                    new AutoCADButton
                    {
                        // CommandName, FeatureKey and ClassName all come from the command type and
                        // its FeatureInfo, so renaming a command class or changing a Key changes
                        // the button with it.
                        CommandName = InsertGrille.CommandName,
                        FeatureKey = InsertGrille.FeatureInfo.Key,
                        ButtonText = "Insert Grille",
                        ToolTip = "Search grilles with FenmeRen BelviLix Selection Tool and insert selected product to project.",
                        LongDescription = string.Empty,
                        ClassName = typeof(InsertGrille).FullName,
                        ToolTipImage = toolTipImage,
                        Image = Resources.Grills_icon_16x16,
                        LargeImage = Resources.Grills_icon_32x32,
                        ConnSettings = new ConnectionSettings
                        {
                            PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())
                        }
                    },
                    new AutoCADButton
                    {
                        CommandName = InsertRoofCowl.CommandName,
                        FeatureKey = InsertRoofCowl.FeatureInfo.Key,
                        ButtonText = "Insert Roof Cowl",
                        ToolTip = "Search roof cowls and roof ducts with FenmeRen BelviLix Selection Tool and insert selected products to project.",
                        LongDescription = string.Empty,
                        ClassName = typeof(InsertRoofCowl).FullName,
                        ToolTipImage = toolTipImage,
                        Image = Resources.Roof_cowls_icon_16x16,
                        LargeImage = Resources.Roof_cowls_icon_32x32,
                        ConnSettings = new ConnectionSettings
                        {
                            PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())
                        }
                    },
                    new AutoCADButton
                    {
                        CommandName = InsertWallCover.CommandName,
                        FeatureKey = InsertWallCover.FeatureInfo.Key,
                        ButtonText = "Insert Wall Cover",
                        ToolTip = "Search wall covers with FenmeRen BelviLix Selection Tool and insert selected product to project.",
                        LongDescription = string.Empty,
                        ClassName = typeof(InsertWallCover).FullName,
                        ToolTipImage = toolTipImage,
                        Image = Resources.Wall_device_icon_16x16,
                        LargeImage = Resources.Wall_device_icon_32x32,
                        ConnSettings = new ConnectionSettings
                        {
                            PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())
                        }
                    }
                }
            };

            // Runs after the buttons exist, because it works on AutoCADSettings.Buttons.
            ApplyFeatureInfosToButtons();
        }

        public void ApplyFeatureInfosToButtons()
        {
            // Reads the command statics at call time, so a feature info assigned to a command
            // after initialization is picked up the next time this runs.
            var featureInfos = new List<ConnectFeatureInfo>() { InsertGrille.FeatureInfo, InsertRoofCowl.FeatureInfo, InsertWallCover.FeatureInfo };
            ButtonUtils.ApplyOnlyDataChanges(AutoCADSettings.Buttons, featureInfos);
        }
    }
}
