/*
 * Fills in the manufacturer-specific settings for the module on top of the base application
 * settings. It sets identity values, assigns the static FeatureInfo of the Insert, InsertPipes and
 * Bom commands, and builds one ribbon tab whose panel has a button per command. The button
 * definitions read those FeatureInfo keys and command names, so the FeatureInfo assignments must
 * come before the button list. Finally the three feature infos are copied onto the buttons.
 */
using System.Collections.Generic;
using System.Reflection;
using BelviLix.Plugins;
using DalneNex.Connect.AutoCAD.Bratevel.Commands;
using DalneNex.Connect.AutoCAD.Bratevel.Properties;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using RenriRix.Data;
using static DalneNex.Connect.Common.CommonSettings;

namespace DalneNex.Connect.AutoCAD.Bratevel.Settings
{
    // The module's own resources; 031's public DalneNex.Connect.AutoCAD.Resources would hide them here.
    using Resources = DalneNex.Connect.AutoCAD.Bratevel.Properties.Resources;

    public class AppSettings : ApplicationSettings
    {
        public override void Initialize(bool checkForUpdates, params object[] parameters)
        {
            // The parameters are not used; only checkForUpdates is passed on.
            InitializeAppSettings(checkForUpdates);
        }

        public void InitializeAppSettings(bool checkForUpdates)
        {
            // Runs the shared base setup before the module-specific values below are assigned.
            InitializeApplicationSettings(checkForUpdates);

            // Bom matches part manufacturers against this text with a substring test, and the
            // panel name and XRecordKeyManufacturerName reuse it.
            ManufacturerName = "Bratevel";
            AppName = $"Bratevel BelviLix Connect {GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly())}";
            AppType = ApplicationType.SpecificManufacturer;
            XRecordKey = "BelviLixConnectBratevel";
            XRecordKeyManufacturerName = ManufacturerName;
            PlainUseSupported = false; // plain use not supported

            // Each command class keeps its feature info in a static property. Bom's constructor
            // reads Bom.FeatureInfo, so this must run before any Bom instance is created.
            Insert.FeatureInfo = GetDefaultAppSettings("BratevelMCSTInsert", "BratevelMCSTInsertHelp", typeof(Insert));
            InsertPipes.FeatureInfo = GetDefaultAppSettings("BratevelMCSTInsertPipes", "BratevelMCSTInsertPipesHelp", typeof(InsertPipes));
            Bom.FeatureInfo = GetDefaultAppSettings("BratevelMCSTBom", "BratevelMCSTBomHelp", typeof(Bom));


            // The same logo serves as the tooltip image for all three buttons.
            var transparentImage = Resources.logo_mcst_bratevel;
            var versionNumber = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly());

            // AssemblyName and each button's ClassName point the ribbon at command types in this
            // assembly, and the panel is named after ManufacturerName.
            AutoCADSettings = new AutoCADUISettings()
            {
                TabName = "BelviLix Connect",
                TabNames = new List<string>() { "BelviLix Connect" },
                PanelName = $"{ManufacturerName}",
                AssemblyName = typeof(GALSARENApp).Assembly.Location,
                Buttons = new List<AutoCADButton>()
                {
                    new AutoCADButton
                    {
                        // CommandName and FeatureKey tie the button to its command class and the
                        // FeatureInfo assigned above.
                        CommandName = Insert.CommandName,
                        FeatureKey = Insert.FeatureInfo.Key,
                        ButtonText = "Insert",
                        ToolTip = "Search radiator and related products with Bratevel BelviLix Selection Tool" +
                                  " and insert selected products to project.",
                        LongDescription = string.Empty,
                        ClassName = typeof(Insert).FullName,
                        ToolTipImage = transparentImage,
                        Image = Resources.Bratevel_AutoCAD_tool_buttons_alt2_AH_999,
                        LargeImage = Resources.Bratevel_AutoCAD_tool_buttons_alt2_AH_999,
                        ConnSettings = new ConnectionSettings() { PluginVersion = versionNumber },
                        UseBelviLixDialogs = false
                    },
                    new AutoCADButton
                    {
                        CommandName = InsertPipes.CommandName,
                        FeatureKey = InsertPipes.FeatureInfo.Key,
                        ButtonText = "Insert Pipes",
                        ToolTip = "Draw heating pipes for selected Bratevel radiators.",
                        LongDescription = string.Empty,
                        ClassName = typeof(InsertPipes).FullName,
                        ToolTipImage = transparentImage,
                        Image = Resources.Bratevel_AutoCAD_tool_buttons_alt2_AH_9992,
                        LargeImage = Resources.Bratevel_AutoCAD_tool_buttons_alt2_AH_9992,
                        ConnSettings = new ConnectionSettings() { PluginVersion = versionNumber },
                        UseBelviLixDialogs = false
                    },
                    new AutoCADButton
                    {
                        CommandName = Bom.CommandName,
                        FeatureKey = Bom.FeatureInfo.Key,
                        ButtonText = "BOM",
                        ToolTip = "Generate the bill of materials list from all Bratevel and related products from the drawing.",
                        LongDescription = string.Empty,
                        ClassName = typeof(Bom).FullName,
                        ToolTipImage = transparentImage,
                        Image = Resources.Bratevel_AutoCAD_tool_buttons_alt2_AH_9993,
                        LargeImage = Resources.Bratevel_AutoCAD_tool_buttons_alt2_AH_9993,
                        ConnSettings = new ConnectionSettings() { PluginVersion = versionNumber },
                        UseBelviLixDialogs = false
                    }
                }
            };

            // Copies the freshly assigned default feature infos onto the buttons just built.
            ApplyFeatureInfosToButtons();
        }

        public void ApplyFeatureInfosToButtons()
        {
            // The list holds the infos in the same order as the buttons: Insert, InsertPipes, Bom.
            // GALSARENApp calls a variant that takes host-supplied infos instead.
            ButtonUtils.ApplyOnlyDataChanges(AutoCADSettings.Buttons, new List<ConnectFeatureInfo>()
            {
                Insert.FeatureInfo, InsertPipes.FeatureInfo, Bom.FeatureInfo
            });
        }
    }
}
