/*
 * Labels a selected unit with its product code. StartPreOperation has the user select the unit,
 * reads the unit's note through MagiCOM and keeps the note's first line as productCode, along with
 * the first selected object. StartOperation passes both to AddProductCodeTextForUnit once BelviLix
 * is confirmed loaded. Those two fields are only filled by StartPreOperation, so it has to run
 * before StartOperation.
 */
using Autodesk.AutoCAD.DatabaseServices;

using BelviLix.Plugins.MagiCOM;

using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Enums;

using System;
using System.Linq;

using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    public partial class AddUnitText : CommandBase
    {
        /// <summary>
        /// Info reads the static FeatureInfo, so every instance builds its product selection from
        /// the one shared feature info.
        /// </summary>
        public AddUnitText()
        {
            productSelection = new ProductSelection(GALSARENApp.AllSettings, Info);
            InvokeOnFeatureCreated();
        }

        public static string CommandName => GetCommandName(typeof(AddUnitText));

        public static ConnectFeatureInfo FeatureInfo { get; set; }

        public override string CommandsName => CommandName;

        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        protected override string AppName => GALSARENApp.AllSettings.AppName;

        /// <summary>
        /// Both fields are set in StartPreOperation and read in StartOperation. If a later
        /// pre-operation returns before assigning them, they keep the values from the previous run.
        /// </summary>
        private string productCode;
        private Autodesk.AutoCAD.EditorInput.SelectedObject selectedObject;

        [Autodesk.AutoCAD.Runtime.CommandMethod("GALSARENBrinebexAddUnitText")]
        public override void Execute()
        {
            base.Execute();
        }

        public override bool StartPreOperation(params object[] parameters)
        {
            try
            {
                var magicom = new MagiCOM();

                // Select Label
                string handle = BrinebexUtils.GetHandle(out Autodesk.AutoCAD.EditorInput.PromptSelectionResult selection);

                // Get product code from Note attribute

                string noteString = BrinebexUtils.GetNote(magicom, handle);

                // A note that is exactly "Brinebex" or empty marks a unit with no chosen product,
                // so there is no code to write and the command stops here.
                if (noteString.Equals("Brinebex") || string.IsNullOrEmpty(noteString))
                {
                    ErrorUtils.ShowInfoMessage(Resources.SelectValidProvision);
                    return false;
                }

                // Only the text before the first line break counts. With Windows line endings, a
                // note "AB-110\r\nwall" gives "AB-110". A note that starts with a line break gives
                // an empty code, which makes the method return false below.
                productCode = noteString.Split(new[] { Environment.NewLine }, StringSplitOptions.None).First();

                // When the selection holds several objects, only the first is passed on.
                selectedObject = selection.Value[0];

                return !string.IsNullOrEmpty(productCode) && selectedObject != null;
            }
            catch (Exception ex)
            {
                // The Exception alias makes this catch take only AutoCAD runtime exceptions, so
                // any other exception type leaves the method.
                ErrorUtils.ShowErrorMessage(ex.Message);
                return false;
            }
        }

        public override bool StartOperation(params object[] parameters)
        {
            // The label is only added when BelviLix is loaded, and the BelviLix check runs first so
            // AddProductCodeTextForUnit is skipped otherwise.
            return MagiComUtils.GetMagiComUtilsInstance().IsBelviLixLoaded(20173206)
                && AddProductCodeTextForUnit(selectedObject, productCode);
        }

        public override bool StartPostOperation(params object[] parameters)
        {
            return true;
        }
    }
}
