// The wall that Brinebex units go through: picked as its start and end points and its thickness.
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace DalneNex.Connect.AutoCAD.Brinebex.Input
{
    /// <summary>
    /// Asks three prompts in a fixed order; a cancel at any of them returns at once and skips the
    /// rest.
    /// </summary>
    public class WallInput
    {
        /// <summary>Asks for the wall's start point, end point and thickness; Esc at any prompt cancels.</summary>
        public WallSelection Select()
        {
            var editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            var start = editor.GetPoint(new PromptPointOptions("Select wall start point"));
            if (start.Status == PromptStatus.Cancel)
            {
                return WallSelection.Cancelled;
            }

            var end = editor.GetPoint(new PromptPointOptions("Select wall end point"));
            if (end.Status == PromptStatus.Cancel)
            {
                return WallSelection.Cancelled;
            }

            var thickness = editor.GetDistance(new PromptDistanceOptions("Wall thickness"));
            if (thickness.Status == PromptStatus.Cancel)
            {
                return WallSelection.Cancelled;
            }

            // Runs only after all three answers: a non-OK status, start and end equal within the
            // global tolerance, or a thickness below 1 gives Invalid. For example, a thickness of
            // 0.4 is rejected before rounding could turn it into 0.
            if (start.Status != PromptStatus.OK || end.Status != PromptStatus.OK || thickness.Status != PromptStatus.OK
                || start.Value.IsEqualTo(end.Value, Tolerance.Global) || thickness.Value < 1)
            {
                return WallSelection.Invalid;
            }

            return new WallSelection
            {
                StartPoint = start.Value,
                EndPoint = end.Value,
                Thickness = (int)System.Math.Round(thickness.Value),
            };
        }
    }

    /// <summary>
    /// As with ProvisionSelection, Cancelled keeps IsValid true, so callers must test IsCancelled
    /// first; both Cancelled and Invalid leave the points at their defaults.
    /// </summary>
    public class WallSelection
    {
        public WallSelection()
        {
            IsValid = true;
        }

        public static WallSelection Cancelled => new WallSelection { IsCancelled = true };

        public static WallSelection Invalid => new WallSelection { IsValid = false };

        public Point3d StartPoint { get; set; }

        public Point3d EndPoint { get; set; }

        /// <summary>The unit vector from the start point to the end point.</summary>
        public Vector3d Direction => (EndPoint - StartPoint).GetNormal();

        /// <summary>
        /// A whole number of drawing units, at least 1 when the selection is valid.
        /// </summary>
        public int Thickness { get; set; }

        public bool IsValid { get; private set; }

        public bool IsCancelled { get; private set; }
    }
}
