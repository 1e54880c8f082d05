/*
 * Prompts for pipes either directly in the drawing or inside an xref opened for in-place editing,
 * and builds a Pipe from each selected part using PipeDataCollector. Typing the Xref keyword
 * throws from the keyword handler, which aborts the first prompt. The catch then switches to xref
 * mode, where an xref is picked, opened with -REFEDIT and a second selection runs. After reference
 * editing has started, each exit closes it with REFCLOSE. The result is a sorted PipeSelection, or
 * PipeSelection.Cancelled or PipeSelection.Invalid.
 */
using System;
using BelviLix.Plugins.MagiCOM;
using Autodesk.AutoCAD.Geometry;
using System.Linq;
using Autodesk.AutoCAD.EditorInput;
using System.Collections.Generic;
using DalneNex.Connect.AutoCAD.Brinebex.Model;

namespace DalneNex.Connect.AutoCAD.Brinebex.Input
{
    public class PipeInput
    {
        private readonly MagiCOM magiCom;

        public PipeInput()
        {
            this.magiCom = new MagiCOM();
        }

        public PipeSelection Select()
        {
            var editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            bool useXref = false;
            string xrefFile = string.Empty;

            var options = new PromptSelectionOptions
            {
                AllowDuplicates = false,
                SingleOnly = false,
            };
            options.Keywords.Add("Xref");
            options.MessageForAdding = "Select pipes [Xref]";
            // Throwing here is what ends GetSelection when the keyword is typed; any exception
            // from the prompt is then treated as a request for xref mode.
            options.KeywordInput += (object sender, SelectionTextInputEventArgs args) => { throw new Exception(); };

            PromptSelectionResult selectionResult = null;
            try
            {
                selectionResult = editor.GetSelection(options);
            }
            catch (Exception)
            {
                useXref = true;
            }

            if (useXref)
            {
                selectionResult = GetSelectionFromXref(out xrefFile);
            }

            // A null result means the xref pick was not completed and -REFEDIT never ran, so the
            // second condition keeps REFCLOSE from running in that case.
            if (selectionResult == null || selectionResult.Status == PromptStatus.Cancel)
            {
                CloseXrefEditing(useXref && selectionResult != null);
                return PipeSelection.Cancelled;
            }

            // Statuses other than OK and Cancel mark the selection invalid rather than cancelled.
            if (selectionResult.Status != PromptStatus.OK)
            {
                return ReturnInvalidPipeSelection(useXref);
            }

            var pipes = new List<Pipe>();
            var objectIds = selectionResult.Value.GetObjectIds();
            var handles = objectIds.Select(o => o.Handle.Value.ToString("X"));
            foreach (var handle in handles)
            {
                PipeDataCollector.GetStartAndEndPoints(handle, out var startPoint, out var endPoint);
                if (!PipeDataCollector.CheckPartClassName(handle))
                {
                    return ReturnInvalidPipeSelection(useXref);
                }

                PipeDataCollector.GetSize(handle, out double pipeSize);
                // A size within 0.001 of zero counts as missing and rejects the whole selection.
                if (Math.Abs(pipeSize) < 0.001)
                {
                    return ReturnInvalidPipeSelection(useXref);
                }

                PipeDataCollector.GetMaterial(handle, out string material);
                if (!PipeDataCollector.GetIfcGuid(handle, out string ifcGuid))
                {
                    return ReturnInvalidPipeSelection(useXref);
                }

                // In xref mode the handle is stored empty and only the IFC GUID identifies the
                // pipe; Convert.ToInt32 rounds the size to the nearest integer with halves going
                // to even, so 22.5 becomes 22.
                pipes.Add(new Model.Pipe(useXref ? string.Empty : handle, ifcGuid, Convert.ToInt32(pipeSize), material, startPoint, endPoint));
            }

            // Reference editing is closed only after every part has been read.
            CloseXrefEditing(useXref);

            return new PipeSelection
            {
                Pipes = BrinebexUtils.SortPipes(ref pipes),
                Distance = PipeSelection.DefaultDistance,
                XrefFile = xrefFile,
                Editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor,
            };
        }

        private PipeSelection ReturnInvalidPipeSelection(bool useXref)
        {
            CloseXrefEditing(useXref);
            return PipeSelection.Invalid;
        }

        private static void ChangeXrefToEditable(Point3d xrefPosition)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Command("_.-REFEDIT", xrefPosition, "_O", "_A", "_N");
        }

        /// <summary>
        /// Returns null without starting reference editing when the xref pick is not OK. Otherwise
        /// it records the xref path, opens the xref for editing at the picked point and prompts
        /// again without the keyword.
        /// </summary>
        private PromptSelectionResult GetSelectionFromXref(out string xrefFile)
        {
            xrefFile = string.Empty;
            var editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            var entityResult = editor.GetEntity("Select xref ");
            if (entityResult.Status != PromptStatus.OK)
            {
                return null;
            }

            xrefFile = XrefUtils.ReadXrefPath(entityResult.ObjectId);
            ChangeXrefToEditable(entityResult.PickedPoint);
            return editor.GetSelection(new PromptSelectionOptions
            {
                SingleOnly = false,
                MessageForAdding = "Select pipes",
            });
        }

        private void CloseXrefEditing(bool useXref)
        {
            if (useXref)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Command("REFCLOSE", "_D");
            }
        }
    }
}
