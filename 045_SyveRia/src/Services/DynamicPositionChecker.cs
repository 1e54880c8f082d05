/*
 * Accepts a position only if it lies inside the space's box and outside every hole footprint. Both
 * box bounds are inclusive. Null Holes count as no holes. The integer coordinates are compared
 * directly against LeftBottomPoint and Size.
 */
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;

namespace SyveRia.Services
{
    public class DynamicPositionChecker : IDynamicPositionChecker
    {
        public bool IsPositionPossible(Point3<int> position, AutoRouterSpace space)
        {
            var pt = new Point2D(position.X, position.Y);
            var isHole = space.Holes?.Any(hole => hole.EnclosesPoint(pt)) == true;
            return
                position.X >= space.LeftBottomPoint.X && position.X <= space.LeftBottomPoint.X + space.Size.X &&
                position.Y >= space.LeftBottomPoint.Y && position.Y <= space.LeftBottomPoint.Y + space.Size.Y &&
                position.Z >= space.LeftBottomPoint.Z && position.Z <= space.LeftBottomPoint.Z + space.Size.Z &&
                !isHole;
        }
    }
}
