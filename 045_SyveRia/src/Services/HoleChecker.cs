/*
 * Reports whether a point, or a polygon, relates to any hole in a list, giving false for a null
 * list or null polygon instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Interfaces;
using SyveRia.Utils.MathNet;

namespace SyveRia.Services
{
    public class HoleChecker : IHoleChecker
    {
        public bool PtIsInsideHoles(List<Polygon2D> holes, Point2D point)
        {
            if (holes == null) return false;

            // Null entries in the list are treated as not enclosing the point.
            return holes.Any(hole => hole?.EnclosesPoint(point) ?? false);
        }

        public bool PolygonIsInsideHoles(List<Polygon2D> holes, Polygon2D polygon)
        {
            if (polygon == null) return false;
            if(holes == null) return false;

            return holes.Any(hole => GeometryHelpers.PolygonsIntersect(hole, polygon));
        }
    }
}
