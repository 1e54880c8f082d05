using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;

namespace UnderfloorHeating.Common.Route
{
    /// <summary>
    /// Small helpers over route polylines.
    /// </summary>
    public static class RouteUtils
    {
        /// <summary>
        /// Length of the polyline through the points, in the points' units.
        /// </summary>
        public static double GetLength(IList<Point2D> points) =>
            points.Zip(points.Skip(1), (a, b) => a.DistanceTo(b)).Sum();
    }
}
