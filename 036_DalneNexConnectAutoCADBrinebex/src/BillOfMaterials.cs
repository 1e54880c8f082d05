/*
 * Exports a CSV count of the Brinebex units placed in the drawing. StartOperation selects every
 * part matching the MagiCOM type filter and reads each part's void note as its product code,
 * dropping empty notes and the bare "Brinebex" note. It then asks the user for a target file and
 * writes there the text built by GetMaterialList. GetMaterialList groups identical codes and
 * writes one counted row per distinct code.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

using BelviLix.Plugins.MagiCOM;

using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    public class BillOfMaterials : CommandBase
    {
        public BillOfMaterials()
        {
            productSelection = new ProductSelection(GALSARENApp.AllSettings, Info);
            InvokeOnFeatureCreated();
        }

        public static string CommandName => GetCommandName(typeof(BillOfMaterials));

        public static ConnectFeatureInfo FeatureInfo { get; set; }

        public override string CommandsName => CommandName;

        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        protected override string AppName => GALSARENApp.AllSettings.AppName;

        [CommandMethod("GALSARENBrinebexBillOfMaterials")]
        public override void Execute()
        {
            base.Execute();
        }

        public override bool StartOperation(params object[] parameters)
        {
            try
            {
                var magicom = new MagiCOM();

                // Select all wall sleeves
                magicom.SelectPart(@"
<SelectPart>
 <Method>ALL</Method>
 <Filter>
   <Part>
     <Type><ID>63</ID></Type>
   </Part>
 </Filter>
</SelectPart>
", out string selectedParts);

                // The selection comes back as space-separated handles. Each note is trimmed, so "
                // Brinebex " is dropped just like "Brinebex". The whole trimmed note, not only its
                // first line, becomes the code that is grouped later.
                var selectedPartsList = selectedParts.Split(' ')
                    .Select(h =>
                    {
                        magicom.GetPartAtt(h, "/Part/Void/Note", out string note);
                        return (note ?? string.Empty).Trim();
                    })
                    .Where(p => !p.Equals("Brinebex") && !string.IsNullOrEmpty(p))
                    .ToList();

                // There is nothing to export, so the save dialog is not shown.
                if (!selectedPartsList.Any())
                {
                    ErrorUtils.ShowInfoMessage(Resources.NoProvisionFound);
                    return false;
                }

                // Save file dialog for material list
                var defaultFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                var saveFileDialog = new SaveFileDialog(
                    "Save bill of materials",
                    defaultFolder,
                    "csv",
                    "Save bill of materials",
                    (SaveFileDialog.SaveFileDialogFlags)272);

                var result = saveFileDialog.ShowDialog();

                // Cancel or Abort ends the command without writing a file.
                if (result == System.Windows.Forms.DialogResult.Cancel || result == System.Windows.Forms.DialogResult.Abort)
                {
                    return false;
                }

                var outputFileName = saveFileDialog.Filename;

                if (string.IsNullOrEmpty(outputFileName))
                {
                    return false;
                }

                // Get material list from selection
                var materialList = GetMaterialList(selectedPartsList);

                // Create material list
                File.WriteAllText(outputFileName, materialList);

                return true;
            }
            catch (UnauthorizedAccessException ex)
            {
                // An UnauthorizedAccessException, such as when the chosen file cannot be written,
                // shows its own message.
                ErrorUtils.ShowErrorMessage(ex.Message);
                return false;
            }
            catch
            {
                // Any other failure, from MagiCOM or from writing the file, shows the same
                // invalid-provision info message instead of the exception text.
                ErrorUtils.ShowInfoMessage(Resources.SelectValidProvision);
                return false;
            }
        }

        /// <summary>
        /// Builds the CSV text: a title row, an empty row, then one row per distinct code with the
        /// count in the first column and the code in the second. For codes A, B, A the rows are "2,
        /// A" then "1, B", because the groups keep the order in which each code first appears.
        /// </summary>
        private static string GetMaterialList(IEnumerable<string> productCodes)
        {
            var csvBuilder = new CsvBuilder();

            csvBuilder.Column("BelviLix HPV - Bill of materials - Brinebex units");
            csvBuilder.NextRow();
            csvBuilder.NextRow();

            // Grouping by the code itself means unit.First() is the group's code and unit.Count()
            // is the number of parts carrying that note.
            var units = from p in productCodes group p by p into g select g;

            foreach (var unit in units)
            {
                csvBuilder.Column($"{unit.Count()}");
                csvBuilder.Column(unit.First());
                csvBuilder.NextRow();
            }

            return csvBuilder.Result;
        }
    }
}
