/*
 * Reopens the product browser for a unit already placed in the drawing. StartPreOperation gets the
 * selected part's handle and joins its four UserVar attributes into one JSON string. It
 * deserializes that string as BrinebexJsonData and builds a ProvisionRequest from it and the
 * part's note. StartOperation then calls BrowseProducts, and StartPostOperation does nothing
 * further. Execute_OLD performs the same steps inline under its own selection prompt.
 */
using Autodesk.AutoCAD.DatabaseServices;

using BelviLix.Plugins.MagiCOM;

using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.AutoCAD.Brinebex.Serialization;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;

using Newtonsoft.Json;

using System;
using System.Linq;
using System.Text.RegularExpressions;

using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    public class ViewUnit : InsertCommandBase
    {
        /// <summary>
        /// BrinebexProductSelection is required by the cast in SetProvisionRequest.
        /// </summary>
        public ViewUnit()
        {
            productSelection = new BrinebexProductSelection(GALSARENApp.AllSettings, Info);
            InvokeOnFeatureCreated();
        }

        public static string CommandName => GetCommandName(typeof(ViewUnit));

        public static ConnectFeatureInfo FeatureInfo { get; set; }

        public override string CommandsName => CommandName;

        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        protected override string AppName => GALSARENApp.AllSettings.AppName;

        [Autodesk.AutoCAD.Runtime.CommandMethod("GALSARENBrinebexViewUnit")]
        public override void Execute()
        {
            base.Execute();
        }

        public override bool StartPreOperation(params object[] parameters)
        {
            try
            {
                string handle = BrinebexUtils.GetHandle();
                // A null handle means nothing was selected, and the command ends here without its
                // own message.
                if (handle == null)
                {
                    return false;
                }

                var magicom = new MagiCOM();

                // The unit's JSON is read back as four UserVar chunks joined in index order.
                string jsonData = GetJsonData(magicom, handle);

                if (!TryDeserializeBrinebexJsonData(jsonData, out var deserialized))
                {
                    return false;
                }

                // The note becomes the request's comment as read, unlike AddUnitText, which keeps
                // only the note's first line.
                string noteString = BrinebexUtils.GetNote(magicom, handle);

                SetProvisionRequest(deserialized, noteString);

                return productSelection.Initialize();
            }
            catch (System.Exception ex)
            {
                // This catch takes System.Exception, so any failure ends here with its message.
                // That includes an unparsable part string or an empty Hull in SetProvisionRequest.
                ErrorUtils.ShowErrorMessage(ex.Message);
                return false;
            }
        }

        public override bool StartOperation(params object[] parameters)
        {
            productSelection.BrowseProducts();

            // Returns true whatever the browser result; unlike InsertUnit, CustomData is not
            // checked.
            return true;
        }

        public override bool StartPostOperation(params object[] parameters)
        {
            return true;
        }

        /// <summary>
        /// A null result, such as from the JSON literal null, is thrown so it takes the same path
        /// as invalid JSON. That path shows a message when showErrorMessage is true, then returns
        /// false.
        /// </summary>
        private bool TryDeserializeBrinebexJsonData(string json, out BrinebexJsonData deserialized, bool showErrorMessage = true)
        {
            deserialized = null;
            try
            {
                deserialized = JsonConvert.DeserializeObject<BrinebexJsonData>(json);
                if (deserialized == null)
                {
                    throw new NullReferenceException($"({nameof(BrinebexJsonData)}) 'deserialized' is null");
                }
                return true;
            }
            catch
            {
                if (showErrorMessage)
                {
                    ErrorUtils.ShowInfoMessage(Resources.SelectFirstVoidObjectInAGroup);
                }
                return false;
            }
        }

        private string GetJsonData(MagiCOM magicom, string handle)
        {
            string jsonData = string.Empty;
            // Always reads four attributes; one read as null or empty adds nothing to the string.
            for (int i = 0; i < 4; i++)
            {
                magicom.GetPartAtt(handle, $"/Part/UserVar[{i}]", out string keyValue);
                jsonData += keyValue;
            }

            return jsonData;
        }

        /// <summary>
        /// Rebuilds a ProvisionRequest from stored data, with Hull as the selected provision ID.
        /// The series is "h" when Hull starts with h or H and "s" otherwise, so "H110" gives "h".
        /// The side vector is formatted like "X:1,Y:0,Z:0". An empty Hull makes First() throw.
        /// </summary>
        private void SetProvisionRequest(BrinebexJsonData deserialized, string note)
        {
            ((BrinebexProductSelection)productSelection).ProvisionRequest = new ProvisionRequest
            {
                SelectedProvisionId = deserialized.Hull,
                Comment = note,
                Series = deserialized.Hull.ToLower().ToCharArray().First().Equals('h') ? "h" : "s",
                Pipes = deserialized.Parts.Select(p =>
                {
                    // Part strings mix a size and a material: "110PE" gives dn 110 from all its
                    // digits and material "PE" from everything else. "PE1-10" would give 110 and
                    // "PE-", and a string with no digits throws here.
                    int dn = int.Parse(Regex.Replace(p, "[^\\d]", string.Empty));
                    string material = Regex.Replace(p, "[\\d]", string.Empty);
                    return new Model.Pipe(dn, material);
                }).ToList(),
                SideVector = $"X:{deserialized.Direction.X},Y:{deserialized.Direction.Y},Z:{deserialized.Direction.Z}"
            };
        }

        /// <summary>
        /// Runs the same steps inline. It prompts for one object, reads the UserVar JSON and the
        /// note, sets the request, then calls base.Execute; only AutoCAD runtime exceptions reach
        /// the outer catch.
        /// </summary>
        [Obsolete]
        public void Execute_OLD()
        {
            try
            {
                var selection = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetSelection(
                    new Autodesk.AutoCAD.EditorInput.PromptSelectionOptions()
                    {
                        SingleOnly = true
                    });

                if (selection.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    return;
                }

                // The handle string is the first object's handle in uppercase hex, so handle value
                // 679 becomes "2A7".
                string handle = selection.Value.GetObjectIds().FirstOrDefault().Handle.Value.ToString("X");

                var magicom = new MagiCOM();
                string jsonData = string.Empty;
                for (int i = 0; i < 4; i++)
                {
                    magicom.GetPartAtt(handle, $"/Part/UserVar[{i}]", out string keyValue);
                    jsonData += keyValue;
                }

                BrinebexJsonData deserialized;
                try
                {
                    deserialized = JsonConvert.DeserializeObject<BrinebexJsonData>(jsonData);
                    if (deserialized == null)
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    ErrorUtils.ShowInfoMessage(Resources.SelectFirstVoidObjectInAGroup);
                    return;
                }

                magicom.GetPartAtt(handle, "/Part/Void/Note", out string noteString);
                ((BrinebexProductSelection)productSelection).ProvisionRequest = new ProvisionRequest()
                {
                    SelectedProvisionId = deserialized.Hull,
                    Comment = noteString,
                    Series = deserialized.Hull.ToLower().ToCharArray().First().Equals('h') ? "h" : "s",
                    Pipes = deserialized.Parts.Select(p =>
                    {
                        int dn = int.Parse(Regex.Replace(p, "[^\\d]", string.Empty));
                        string material = Regex.Replace(p, "[\\d]", string.Empty);
                        return new Model.Pipe(dn, material);
                    }).ToList(),
                    SideVector = $"X:{deserialized.Direction.X},Y:{deserialized.Direction.Y},Z:{deserialized.Direction.Z}"
                };

                base.Execute();
            }
            catch (Exception ex)
            {
                ErrorUtils.ShowErrorMessage(ex.Message);
            }
        }
    }
}
