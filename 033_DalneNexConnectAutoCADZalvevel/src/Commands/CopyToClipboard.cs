/*
 * Adds an AutoCAD command that asks the user to pick a product in the drawing, reads its stored
 * JSON as CustomData and puts the SpecificationDetails text on the Windows clipboard. Its feature
 * info is a static property that AppSettings fills, so every instance shares it.
 */
using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins;
using DalneNex.Connect.AutoCAD.Zalvevel.Settings;
using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.Common.Data;
using System.Linq;
using System.Windows;

namespace DalneNex.Connect.AutoCAD.Zalvevel.Commands
{
   public class CopyToClipboard : CommandBase
   {
      public CopyToClipboard()
      {
         // Info reads the static FeatureInfo, so AppSettings.InitializeAppSettings must have run
         // first or ProductSelection receives null.
         productSelection = new ProductSelection(GALSARENApp.AllSettings, Info);
         InvokeOnFeatureCreated();
      }

      protected override string AppName => GALSARENApp.AllSettings.AppName;

      public static string CommandName => GetCommandName(typeof(CopyToClipboard));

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

      [CommandMethod("GALSARENZalvevelCopyToClipboard")]
      public override void Execute()
      {
         base.Execute();
      }

      public override bool StartOperation(params object[] parameters)
      {
         bool success = false;

         var serializedCustomData = productSelection.SelectProducts("Select the product from the project to copy the data from:", true);

         // Only the first selected entry is used; an empty selection or empty details returns
         // false and shows no message.
         if (serializedCustomData.Count >= 1)
         {
            var data = JSonSerializeUtils.DeserializeObject<CustomData>(serializedCustomData.First());

            if (!string.IsNullOrEmpty(data.SpecificationDetails))
            {
               Clipboard.SetText(data.SpecificationDetails);
               MessageBox.Show("Details copied to clipboard.", "Copy to clipboard", MessageBoxButton.OK, MessageBoxImage.Information);
               success = true;
            }
         }

         return success;
      }
   }
}
