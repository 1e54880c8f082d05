/*
 * Tests whether a point lies inside a polygon and whether a height falls within optional bounds; a
 * null polygon counts as enclosing every point.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Interfaces;

namespace SyveRia.Services
{
    public class AreaChecker : IAreaChecker
    {
        public bool PointIsInsideArea(Polygon2D area, Point2D point)
        {
            return area?.EnclosesPoint(point) ?? true;
        }

        public bool PointIsInsideHeightRange(double height, double? minHeight, double? maxHeight)
        {
            return height.InRange(minHeight, maxHeight, false);
        }
    }
}
