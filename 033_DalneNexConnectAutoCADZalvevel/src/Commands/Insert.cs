/*
 * Adds the insert command for this manufacturer. After the shared insert logic succeeds, it tags
 * the inserted main parts with xrecords holding the manufacturer name and the product's custom
 * data. The feature info is a static shared by all instances and filled by AppSettings.
 */
using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.MagiCOM;
using DalneNex.Connect.AutoCAD.Zalvevel.Settings;
using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.Common.Data;
using System.Linq;

namespace DalneNex.Connect.AutoCAD.Zalvevel.Commands
{
   // The one XDataUtils of the Connect code (031).
   using XDataUtils = DalneNex.Connect.AutoCAD.Utils.XDataUtils;

   public sealed class Insert : InsertCommandBase
   {
      public Insert()
      {
         productSelection = new ProductSelection(GALSARENApp.AllSettings, Info);
         InvokeOnFeatureCreated();

         // Sets handle collection on the shared feature info, so it stays on for later instances;
         // the tagging in StartPostOperation needs CollectedHandles to be non-empty.
         Info.CollectObjectHandles = true;
      }

      protected override string AppName => GALSARENApp.AllSettings.AppName;

      public static string CommandName => GetCommandName(typeof(Insert));

      public static ConnectFeatureInfo FeatureInfo { get; set; }

      public override string CommandsName => CommandName;

      public override ConnectFeatureInfo Info
      {
         get
         {
            return FeatureInfo;
         }
         set
         {
            FeatureInfo = value;
         }
      }

      [CommandMethod("GALSARENZalvevelInsert")]
      public override void Execute()
      {
         base.Execute();
      }

      public override bool StartPostOperation(params object[] parameters)
      {
         bool success = false;
         string customData = string.Empty;

         if (productSelection.ProductDataSet?.HasProductDatas() == true)
         {
            // Takes the first product entry with non-empty custom data; with none, customData
            // stays empty or becomes null, and no tagging happens.
            customData = productSelection.ProductDataSet.ProductDataList.FirstOrDefault(pd => !string.IsNullOrEmpty(pd.CustomData))?.CustomData;
         }

         // Since success is still false here, this simply takes the base result.
         success |= base.StartPostOperation(parameters);

         if (success && !string.IsNullOrEmpty(customData) && CollectedHandles.Count > 0)
         {
            var mainParts = MagiComUtils.GetMagiComUtilsInstance().FindMainParts(CollectedHandles, true);

            foreach (var mainPart in mainParts)
            {
               // Both records go under AppName, which includes the assembly version number.
               XDataUtils.SetXrecord(mainPart, AppName, GALSARENApp.AllSettings.XRecordKeyManufacturerName, GALSARENApp.AllSettings.ManufacturerName);
               XDataUtils.SetXrecord(mainPart, AppName, GALSARENApp.AllSettings.XRecordKey, customData);
            }
         }
         return success;
      }
   }
}
