// The Brinebex units (void provisions) the user selects to edit.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.EditorInput;
using BelviLix.Plugins.MagiCOM;
using DalneNex.Connect.AutoCAD.Brinebex.Model;

namespace DalneNex.Connect.AutoCAD.Brinebex.Input
{
    /// <summary>
    /// Reads a selection of units from the active drawing and turns each one into a Provision keyed
    /// by its handle.
    /// </summary>
    public class ProvisionInput
    {
        /// <summary>Asks for the units; each one is a provision with its handle and its Void/Note comment.</summary>
        public ProvisionSelection Select()
        {
            var editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            var result = editor.GetSelection(new PromptSelectionOptions { MessageForAdding = "Select units" });
            // Cancel is checked first so that Esc gives Cancelled; any other non-OK status becomes
            // Invalid.
            if (result.Status == PromptStatus.Cancel)
            {
                return ProvisionSelection.Cancelled;
            }

            if (result.Status != PromptStatus.OK)
            {
                return ProvisionSelection.Invalid;
            }

            var magicom = new MagiCOM();
            // A handle is written as uppercase hex, e.g. 1234 becomes "4D2", and that string is
            // the key the note is read by; one MagiCOM instance serves every lookup.
            var provisions = result.Value.GetObjectIds()
                .Select(id => id.Handle.Value.ToString("X"))
                .Select(handle => new Provision(handle, BrinebexUtils.GetNote(magicom, handle)))
                .ToList();
            return new ProvisionSelection { Provisions = provisions };
        }
    }

    /// <summary>
    /// Cancelled still has IsValid true, because the constructor sets it, so callers must test
    /// IsCancelled before IsValid.
    /// </summary>
    public class ProvisionSelection
    {
        public ProvisionSelection()
        {
            IsValid = true;
            // Cancelled and Invalid carry an empty list, not null.
            Provisions = new List<Provision>();
        }

        public static ProvisionSelection Cancelled => new ProvisionSelection { IsCancelled = true };

        public static ProvisionSelection Invalid => new ProvisionSelection { IsValid = false };

        public List<Provision> Provisions { get; set; }

        public bool IsValid { get; private set; }

        public bool IsCancelled { get; private set; }
    }
}
