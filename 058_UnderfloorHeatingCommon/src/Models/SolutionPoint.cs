/*
 * A route point flagged as supply or not; the debugger display shows its coordinates and the flag.
 */
using MathNet.Spatial.Euclidean;
using System.Diagnostics;

namespace UnderfloorHeating.Common.Models
{
    [DebuggerDisplay("{Point2D.X},{Point2D.Y} / IsSupply = {IsSupply}")]
    public class SolutionPoint
    {
        #region Public Properties

        public Point2D Point2D { get; set; }

        public bool IsSupply { get; set; }

        #endregion
    }
}
