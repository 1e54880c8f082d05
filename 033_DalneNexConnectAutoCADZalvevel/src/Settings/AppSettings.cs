/*
 * Fills the module's settings in this order: base settings, then manufacturer name, versioned app
 * name and xrecord keys, then the static feature infos of both commands, then a ribbon panel with
 * one button per command. The buttons read the feature keys, so the feature infos must exist
 * before the ribbon is built. ApplyFeatureInfosToButtons then passes both infos to the buttons.
 * Both commands start disabled and hidden.
 */
using DalneNex.Connect.AutoCAD.Zalvevel.Commands;
using DalneNex.Connect.AutoCAD.Zalvevel.Properties;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.PluginSettings;
using RenriRix.Data;
using System.Collections.Generic;
using System.Reflection;

namespace DalneNex.Connect.AutoCAD.Zalvevel.Settings
{
    // The module's own resources; 031's public DalneNex.Connect.AutoCAD.Resources would hide them here.
    using Resources = DalneNex.Connect.AutoCAD.Zalvevel.Properties.Resources;

   public class AppSettings : ApplicationSettings
   {
      /// <summary>
      /// The extra parameters are ignored.
      /// </summary>
      public override void Initialize(bool checkForUpdates, params object[] parameters)
      {
         InitializeAppSettings(checkForUpdates);
      }

      public void InitializeAppSettings(bool checkForUpdates)
      {
         InitializeApplicationSettings(checkForUpdates);

         ManufacturerName = "Zalvevel";
         // The assembly version number is appended. Insert also passes this name when writing
         // xrecords, so the name differs between versions.
         AppName = "Zalvevel BelviLix Connect " + Assembly.GetExecutingAssembly().GetVersionNumber();
         AppType = CommonSettings.ApplicationType.Product;
         XRecordKey = "BelviLixConnectZalvevel";
         // The manufacturer name doubles as the key of the manufacturer xrecord, so both are
         // "Zalvevel".
         XRecordKeyManufacturerName = ManufacturerName;
         PlainUseSupported = false;

         // Replaces the static info on each call, so any earlier enabled or visible state is reset
         // until feature infos are applied again.
         Insert.FeatureInfo = new ConnectFeatureInfo
         {
            IsEnabled = false,
            IsVisible = false,
            IsEnabledByDefault = false,
            Key = "ZalvevelMCSTInsert",
            HelpKey = "ZalvevelMCSTInsertHelp",
            UseBelviLixDialogs = true,
            UseToken = true,
            CommandType = typeof(Insert)
         };

         CopyToClipboard.FeatureInfo = new ConnectFeatureInfo
         {
            IsEnabled = false,
            IsVisible = false,
            IsEnabledByDefault = false,
            Key = "ZalvevelMCSTCopyToClipboard",
            HelpKey = "ZalvevelMCSTCopyToClipboardHelp",
            UseBelviLixDialogs = true,
            UseToken = true,
            CommandType = typeof(CopyToClipboard)
         };

         // The logo serves as the tooltip image of both buttons.
         var logo32 = Resources.logo_mcst_zalvevel;

         AutoCADSettings = new()
         {
            TabName = "BelviLix Connect",
            TabNames = [ "BelviLix Connect" ],
            PanelName = "Zalvevel",
            AssemblyName = Assembly.GetExecutingAssembly().Location,
            Buttons =
            [
               new()
               {
                  // CommandName, FeatureKey and ClassName tie this button to the Insert command;
                  // the version in ConnSettings matches the one in AppName.
                  CommandName = Insert.CommandName,
                  FeatureKey = Insert.FeatureInfo.Key,
                  ButtonText = "Insert Product",
                  ToolTip = "Search products with Zalvevel BelviLix Selection Tool and insert selected product to project.",
                  LongDescription = string.Empty,
                  ClassName = typeof(Insert).FullName,
                  ToolTipImage = logo32,
                  Image = Resources.Insert_16x16,
                  LargeImage = Resources.Insert_32x32,
                  ConnSettings = new ConnectionSettings { PluginVersion = Assembly.GetExecutingAssembly().GetVersionNumber() }
               },
               new()
               {
                  CommandName = CopyToClipboard.CommandName,
                  FeatureKey = CopyToClipboard.FeatureInfo.Key,
                  ButtonText = "Copy to Clipboard",
                  ToolTip = "Copy product specification details from unit in project to clipboard.",
                  LongDescription = string.Empty,
                  ClassName = typeof(CopyToClipboard).FullName,
                  ToolTipImage = logo32,
                  Image = Resources.Insert_16x16,
                  LargeImage = Resources.Insert_32x32,
                  ConnSettings = new ConnectionSettings { PluginVersion = Assembly.GetExecutingAssembly().GetVersionNumber() }
               }
            ]
         };

         // Runs last, once both feature infos and the buttons exist.
         ApplyFeatureInfosToButtons();
      }

      public void ApplyFeatureInfosToButtons()
      {
         // Lists the current static infos, so it reflects whatever was last assigned to either
         // command.
         var featureInfos = new List<ConnectFeatureInfo>
         {
            Insert.FeatureInfo,
            CopyToClipboard.FeatureInfo
         };

         AutoCADSettings.Buttons.ApplyOnlyDataChanges(featureInfos);
      }
   }
}
