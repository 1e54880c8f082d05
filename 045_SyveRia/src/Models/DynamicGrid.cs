using System;
using System.Collections.Generic;
using SyveRia.Models.Geometry;

namespace SyveRia.Models
{
    /// <summary>
    /// A 3D grid of cubic cells for the dynamic cell router; each node holds its own index.
    /// </summary>
    public class DynamicGrid
    {
        private readonly GridIndex[,,] _nodes;
        private readonly GridIndex _referencePosition;
        private readonly Point3<double> _referenceAbsolutePoint;

        public DynamicGrid(int width, int height, int depth, GridIndex referencePosition, Point3<double> referenceAbsolutePoint, double gridLength)
        {
            _nodes = new GridIndex[width, height, depth];
            _referencePosition = referencePosition;
            _referenceAbsolutePoint = referenceAbsolutePoint;
            GridLength = gridLength;
        }

        public double GridLength { get; }
        public int Width => _nodes.GetLength(0);
        public int Height => _nodes.GetLength(1);
        public int Depth => _nodes.GetLength(2);

        public void SetNodeAtPos(int x, int y, int z, GridIndex node) => _nodes[x, y, z] = node;

        /// <summary>The centre of a cell in absolute coordinates.</summary>
        public Point3<double> GetNodeAbsolutePos(GridIndex index)
        {
            return new Point3<double>(
                _referenceAbsolutePoint.X + (index.X - _referencePosition.X + 0.5) * GridLength,
                _referenceAbsolutePoint.Y + (index.Y - _referencePosition.Y + 0.5) * GridLength,
                _referenceAbsolutePoint.Z + (index.Z - _referencePosition.Z + 0.5) * GridLength);
        }

        /// <summary>The index of the cell holding an absolute point.</summary>
        public GridIndex GetNodeAtAbsolutePosition(Point3<double> point)
        {
            return new GridIndex(
                _referencePosition.X + (int)Math.Floor((point.X - _referenceAbsolutePoint.X) / GridLength),
                _referencePosition.Y + (int)Math.Floor((point.Y - _referenceAbsolutePoint.Y) / GridLength),
                _referencePosition.Z + (int)Math.Floor((point.Z - _referenceAbsolutePoint.Z) / GridLength));
        }

        /// <summary>
        /// The nodes beside a node along the axes; with diagonals also those across the XY corners.
        /// </summary>
        public IEnumerable<GridIndex> Neighbors(GridIndex node, bool withDiagonals)
        {
            for (var dx = -1; dx <= 1; dx++)
            for (var dy = -1; dy <= 1; dy++)
            for (var dz = -1; dz <= 1; dz++)
            {
                var steps = Math.Abs(dx) + Math.Abs(dy) + Math.Abs(dz);
                if (steps == 0 || (steps > 1 && !(withDiagonals && dz == 0 && steps == 2))) continue;
                int x = node.X + dx, y = node.Y + dy, z = node.Z + dz;
                if (x < 0 || y < 0 || z < 0 || x >= Width || y >= Height || z >= Depth || _nodes[x, y, z] == null) continue;
                yield return _nodes[x, y, z];
            }
        }
    }
}
