/*
 * Snaps absolute 3D points to the midpoint of the grid cell that contains them. The grid is
 * anchored at the space's left-bottom point, and each cell has side GridLength. A point is turned
 * into a cell index relative to that anchor and then back into the cell's absolute midpoint. The
 * 2D and IPointConverter methods all go through ConvertToEquivalentCellMidPoint3.
 */
using SyveRia.Interfaces;
using SyveRia.Models;
using System;
using SyveRia.Extensions;
using SyveRia.Models.Geometry;

namespace SyveRia.Services
{
    public class CellRouterPointConverter : IAbsolutePointToAbsoluteCellMidPointConverter, IPointConverter<int, double>
    {
        private readonly Point3<double> _referencePoint;
        private readonly double _gridLength;
        private readonly int _gridWidth;
        private readonly int _gridHeight;
        private readonly int _gridDepth;

        public CellRouterPointConverter(AutoRouterSpace space)
        {
            _referencePoint = space.LeftBottomPoint;
            _gridLength = space.GridLength;
            // Cell counts per axis round up, so a partial cell at the far edge still counts. For
            // example, size 10 with length 3 gives ceiling(3.33) = 4 cells. These counts are used
            // only to clamp indices in GetGridPosition.
            _gridWidth = (int)Math.Ceiling(space.Size.X / _gridLength);
            _gridHeight = (int)Math.Ceiling(space.Size.Y / _gridLength);
            _gridDepth = (int)Math.Ceiling(space.Size.Z / _gridLength);
        }

        public virtual Point3<double> ConvertToEquivalentCellMidPoint3(Point3<double> point)
        {
            var gridP = GetGridPositionFromAbsolute(point, _referencePoint, _gridLength);
            return GetAbsolutePositionFromGridPosition(gridP, _referencePoint, _gridLength);
        }

        public virtual Point2<int> ConvertToEquivalentCellMidPoint2(Point2<int> point)
        {
            // The integer coordinates are treated as an absolute point at z 0, snapped in 3D, then
            // converted back with ToPoint2Int.
            return ConvertToEquivalentCellMidPoint3(new Point3<double>(point.X, point.Y, 0)).ToPoint2Int();
        }

        public virtual Point3<double> ConvertToPoint3(Point3<double> point)
        {
            return ConvertToEquivalentCellMidPoint3(point);
        }

        public virtual Point2<int> ConvertToPoint2(Point2<int> point)
        {
            return ConvertToEquivalentCellMidPoint2(point);
        }

        private Point3<double> GetAbsolutePositionFromGridPosition(GridIndex gridPosition, Point3<double> referencePoint, double gridLength)
        {
            // A cell's midpoint is index * length + length / 2. For example, index 2 with length 3
            // gives 7.5 before the stored reference point is added.
            var basePosition = new Point3<double>(gridPosition.X * gridLength + (gridLength / 2), gridPosition.Y * gridLength + (gridLength / 2), gridPosition.Z * gridLength + (gridLength / 2));
            return new Point3<double>(basePosition.X + _referencePoint.X, basePosition.Y + _referencePoint.Y, basePosition.Z + _referencePoint.Z);
        }

        private GridIndex GetGridPositionFromAbsolute(Point3<double> absolutePosition, Point3<double> referencePoint, double gridLength)
        {
            var relativePosition = GetRelativePosition(absolutePosition, referencePoint);
            return GetGridPosition(relativePosition, gridLength);
        }

        private GridIndex GetGridPosition(Point3<double> relativePosition, double gridLength)
        {
            // Floor picks the cell that holds the coordinate. Min clamps points at or past the far
            // edge into the last cell: relative 12 with length 3 gives 4, which is clamped to 3
            // when there are 4 cells. There is no lower clamp, so points below the reference point
            // get negative indices.
            var x = (int)Math.Min(Math.Floor(relativePosition.X / gridLength), _gridWidth - 1);
            var y = (int)Math.Min(Math.Floor(relativePosition.Y / gridLength), _gridHeight - 1);
            var z = (int)Math.Min(Math.Floor(relativePosition.Z / gridLength), _gridDepth - 1);
            return new GridIndex(x, y, z);
        }

        private Point3<double> GetRelativePosition(Point3<double> absolutePosition, Point3<double> referencePoint)
        {
            return new Point3<double>(absolutePosition.X - referencePoint.X, absolutePosition.Y - referencePoint.Y, absolutePosition.Z - referencePoint.Z);
        }
    }
}
