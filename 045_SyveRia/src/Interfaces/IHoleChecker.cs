using MathNet.Spatial.Euclidean;

using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Hole tests: cells inside a hole are outside the usable area.
    /// </summary>
    public interface IHoleChecker
    {
        /// <summary>
        ///      Checks is the point inside the holes.
        /// </summary>
        /// <param name="holes">List of holes to check.</param>
        /// <param name="point">Point to check.</param>
        /// <returns></returns>
        bool PtIsInsideHoles(List<Polygon2D> holes, Point2D point);

        /// <summary>
        ///      Checks is the polygon inside the holes.
        /// </summary>
        /// <param name="holes">List of holes to check.</param>
        /// <param name="polygon">Point to check.</param>
        /// <returns></returns>
        bool PolygonIsInsideHoles(List<Polygon2D> holes, Polygon2D polygon);
    }
}
