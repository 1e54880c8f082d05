// Checks the spacing of the selected pipes along the wall.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace DalneNex.Connect.AutoCAD.Brinebex.Input
{
    public class SelectionValidator
    {
        private const double Tolerance = 1.0;

        private readonly List<double> spacings;

        private readonly int distance;

        /// <summary>The spacings between neighbouring pipes (in their sorted order), measured where they come closest to the wall start.</summary>
        public SelectionValidator(PipeSelection pipeSelection, WallSelection wallSelection)
        {
            var points = pipeSelection.Pipes
                .Select(p => new Line3d(p.StartPoint, p.EndPoint).GetClosestPointTo(wallSelection.StartPoint).Point)
                .ToList();
            spacings = points.Zip(points.Skip(1), (a, b) => a.DistanceTo(b)).ToList();
            distance = pipeSelection.Distance;
        }

        /// <summary>True when every spacing is the same as the first (within a millimetre).</summary>
        public bool AreDistancesSame => spacings.All(s => Math.Abs(s - spacings.First()) < Tolerance);

        /// <summary>True when the pipes are at least the selection's distance apart.</summary>
        public bool IsDistanceValid()
        {
            return spacings.All(s => s >= distance - Tolerance);
        }
    }
}
