/*
 * Holds a lazily filled 3D array of routing nodes and maps between grid indices and absolute
 * coordinates. Cells start empty. The first GetNodeAtPos for an index asks the node provider,
 * which is built with this grid and the space, options and obstacles, and then caches its node in
 * the array. The coordinate helpers place cell centres relative to a reference index and point.
 * GetNodesInside, GetElements and the neighbour lookups all read nodes through GetNodeAtPos, so
 * each of them can trigger node creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Interfaces.AStar;
using SyveRia.Models;
using SyveRia.Models.AStar.Grid;
using SyveRia.Models.Geometry;
using SyveRia.Services.AStar;

namespace SyveRia.Extensions
{
    public class SpaceGrid
    {
        /// <summary>
        /// The minimum corner of this index's cell sits at _referenceAbsolutePoint, and all
        /// absolute positions are offsets from this pair.
        /// </summary>
        private readonly GridIndex _referencePosition;
        private readonly Point3<double> _referenceAbsolutePoint;
        private readonly double _gridLength;

        /// <summary>
        /// Indexed as [x, y, z]; a null entry means no node has been stored yet for that cell.
        /// </summary>
        private SpaceGridNode[,,] _grid { get; }
        private readonly ISpaceGridNodeProvider<SpaceGridNode> _nodeProvider;

        public SpaceGrid(SpaceGridParams createParams)
        {
            // Every cell starts null, and these dimensions drive Width, Height, Depth and all
            // bounds checks.
            _grid = new SpaceGridNode[createParams.Width, createParams.Height, createParams.Depth];
            _referencePosition = createParams.ReferencePosition;
            _referenceAbsolutePoint = createParams.ReferenceAbsolutePoint;
            _gridLength = createParams.GridCellSize;

            this.MinSpacing = createParams.Options.RoutingMargin;


            // Created after the array and coordinate fields are assigned, so any call the provider
            // makes back into this grid finds them set.
            _nodeProvider = new SpaceGridNodeProvider(this, createParams.Space, createParams.Width,
                createParams.Height, createParams.Depth, createParams.Options, createParams.Obstacles);
        }

        public int Width { get { return _grid.GetLength(0); } }
        public int Height { get { return _grid.GetLength(1); } }
        public int Depth { get { return _grid.GetLength(2); } }
        public double GridLength { get { return _gridLength; } }
        public double MinSpacing { get; }

        public ISpaceGridNodeProvider<SpaceGridNode> NodeProvider { get { return _nodeProvider; } }

        public Point3<double> MinAbsolutePoint
        {
            // Minimum corner of cell (0,0,0), the absolute origin used by every absolute-to-index
            // conversion below.
            get { return GetNodeAbsoluteCorner(new GridIndex(0, 0, 0)).Item1; }
        }
        public double BottomZ { get { return MinAbsolutePoint.Z; } }
        public double TopZ { get { return MaxAbsolutePoint.Z; } }

        public Point3<double> GetNodeAbsolutePos(IGridIndex nodePos)
        {
            // Centre = reference point + (index - reference index) * length + half a length; with
            // reference index X 2, reference X 100 and length 10, index 0 is centred at 85 and
            // index 2 at 105.
            var relX = (nodePos.X - _referencePosition.X) * _gridLength + _gridLength / 2;
            var relY = (nodePos.Y - _referencePosition.Y) * _gridLength + _gridLength / 2;
            var relZ = (nodePos.Z - _referencePosition.Z) * _gridLength + _gridLength / 2;

            return new Point3<double>(_referenceAbsolutePoint.X + relX,
                                      _referenceAbsolutePoint.Y + relY,
                                      _referenceAbsolutePoint.Z + relZ);
        }

        public Point2D GetNodeAbsolutePos2D(IGridIndex nodePos)
        {
            var relX = (nodePos.X - _referencePosition.X) * _gridLength + _gridLength / 2;
            var relY = (nodePos.Y - _referencePosition.Y) * _gridLength + _gridLength / 2;

            return new Point2D(_referenceAbsolutePoint.X + relX,
                                      _referenceAbsolutePoint.Y + relY);
        }

        public (Point3<double> minPoint, Point3<double> maxPoint) GetNodeAbsoluteCorner(IGridIndex nodePos)
        {
            // Expands the centre by half a cell length on each axis, so adjacent cells share
            // faces.
            var centerPoint = GetNodeAbsolutePos(nodePos);

            var minPoint = new Point3<double>(centerPoint.X - _gridLength / 2,
                                              centerPoint.Y - _gridLength / 2,
                                              centerPoint.Z - _gridLength / 2);

            var maxPoint = new Point3<double>(centerPoint.X + _gridLength / 2,
                                              centerPoint.Y + _gridLength / 2,
                                              centerPoint.Z + _gridLength / 2);


            return (minPoint, maxPoint);
        }

        /// <summary>
        /// Walks x outermost and z innermost and fetches each cell, so a full enumeration creates
        /// every node the provider supplies.
        /// </summary>
        public IEnumerable<SpaceGridNode> GetElements()
        {
            for (int w = 0; w < Width; w++)
            {
                for (int h = 0; h < Height; h++)
                {
                    for (int d = 0; d < Depth; d++)
                    {
                        yield return GetNodeAtPos(w, h, d);
                    }
                }
            }
        }

        /// <summary>
        /// Same order and same node creation as GetElements.
        /// </summary>
        public IEnumerable<SpaceGridNode> GetAllNodes()
        {
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    for (int z = 0; z < Depth; z++)
                    {
                        yield return this.GetNodeAtPos(x, y, z);
                    }
                }
            }
        }


        public IEnumerable<SpaceGridNode> GetNodesInside(Polygon2D polygon2D, double lowZ, double hiZ)
        {

            // Only the bounding box of the polygon's vertices limits the scan; the shape itself is
            // tested per cell below.
            var loX = polygon2D.Vertices.Select(v => v.X).Min();
            var hiX = polygon2D.Vertices.Select(v => v.X).Max();
            var loY = polygon2D.Vertices.Select(v => v.Y).Min();
            var hiY = polygon2D.Vertices.Select(v => v.Y).Max();

            var gridOriginX = MinAbsolutePoint.X;
            // Floor and ceiling widen the box to whole cells, then clamping keeps indices in
            // range; a box wholly outside the grid leaves low above high, so the loop does
            // nothing. E.g. origin X 80, length 10, loX 95 and hiX 118 give indices 1 to 4.
            var lowXIdx = Math.Max(0, (int)(Math.Floor((loX - gridOriginX) / this.GridLength)));
            var highXIdx = Math.Min(Width - 1, (int)Math.Ceiling((hiX - gridOriginX) / this.GridLength));

            var gridOriginY = MinAbsolutePoint.Y;
            var lowYIdx = Math.Max(0, (int)(Math.Floor((loY - gridOriginY) / this.GridLength)));
            var highYIdx = Math.Min(Height - 1, (int)Math.Ceiling((hiY - gridOriginY) / this.GridLength));

            var gridOriginZ = MinAbsolutePoint.Z;
            // Z is widened the same way: origin Z 0, length 10, lowZ 12 and hiZ 27 give indices 1
            // to 3, whose centres 15, 25 and 35 are then filtered down to the first two.
            var lowZIdx = Math.Max(0, (int)(Math.Floor((lowZ - gridOriginZ) / this.GridLength)));
            var highZIdx = Math.Min(Depth - 1, (int)Math.Ceiling((hiZ - gridOriginZ) / this.GridLength));

            var inNodes = new List<SpaceGridNode>();

            for (int curX = lowXIdx; curX <= highXIdx; curX++)
                for (int curY = lowYIdx; curY <= highYIdx; curY++)
                    for (int curZ = lowZIdx; curZ <= highZIdx; curZ++)
                    {
                        var curIdx = new GridIndex(curX, curY, curZ);
                        var p3d = GetNodeAbsolutePos(curIdx);
                        var p2d = new Point2D(p3d.X, p3d.Y);
                        var p2D = GetNodePolygon2D(curIdx);
                        // A cell counts when its centre Z lies in [lowZ, hiZ] and its square and
                        // the polygon collide under the library's vertex test; Z is judged by
                        // centres, not cell bounds.
                        var isInside = (p3d.Z >= lowZ && p3d.Z <= hiZ && Polygon2D.ArePolygonVerticesColliding(polygon2D, p2D));
                        var sgNode = this.GetNodeAtPos(curX, curY, curZ);
                        // Cells whose provider node is null are skipped; the second GetNodeAtPos
                        // call returns the node just cached.
                        if (isInside && sgNode != null){
                            inNodes.Add(this.GetNodeAtPos(curX, curY, curZ));
                        }
                    }
            return inNodes;
        }


        public Point3<double> MaxAbsolutePoint
        {
            // Maximum corner of the last cell, so the grid spans Width, Height and Depth cell
            // lengths from MinAbsolutePoint.
            get { return GetNodeAbsoluteCorner(new GridIndex(Width - 1, Height - 1, Depth - 1)).maxPoint; }
        }

        public IGridIndex GetNodeAtAbsolutePosition(Point3<double> absolutePosition)
        {
            var originAbsolutePoint = MinAbsolutePoint;
            // Floor maps a point to the cell that contains it: origin X 80, length 10 and X 95
            // give 1, and a point below the origin gives a negative index. The result is not
            // range-checked, so test it with IsIndexInsideGrid before passing it to GetNodeAtPos.
            var xIdx = (int)Math.Floor(((absolutePosition.X - originAbsolutePoint.X) / GridLength));
            var yIdx = (int)Math.Floor(((absolutePosition.Y - originAbsolutePoint.Y) / GridLength));
            var zIdx = (int)Math.Floor(((absolutePosition.Z - originAbsolutePoint.Z) / GridLength));

            return new GridIndex(xIdx, yIdx, zIdx);
        }

        public Polygon2D GetNodePolygon2D(IGridIndex nodePos)
        {
            return GetNodePolygon2D(nodePos, _gridLength);
        }

        public Polygon2D GetNodePolygon2D(Point2D nodeCenterAbs)
        {
            return GetNodePolygon2D(nodeCenterAbs, _gridLength);
        }

        public Polygon2D GetNodeNearFieldPolygon2D(IGridIndex nodePos, double distanceFromCell)
        {
            // The square grows by distanceFromCell on every side, e.g. length 10 and distance 3
            // give a side of 16.
            return GetNodePolygon2D(nodePos, _gridLength + distanceFromCell * 2);
        }

        public Polygon2D GetNodeNearFieldPolygon2D(Point2D nodeCenterAbs, double distanceFromCell)
        {
            return GetNodePolygon2D(nodeCenterAbs, _gridLength + distanceFromCell * 2);
        }


        public Polygon2D GetNodePolygon2D(IGridIndex nodePos, double sideLength)
        {
            return GetNodePolygon2D(this.GetNodeAbsolutePos2D(nodePos), sideLength);
        }

        public Polygon2D GetNodePolygon2D(Point2D nodeCenterAbs, double sideLength)
        {
            // Vertices run from the minimum corner to min-X/max-Y, then the maximum corner, then
            // max-X/min-Y.
            double halfLen = sideLength / 2;

            return new Polygon2D(new[] {
                new Point2D(nodeCenterAbs.X - halfLen, nodeCenterAbs.Y - halfLen),
                new Point2D(nodeCenterAbs.X - halfLen, nodeCenterAbs.Y + halfLen),
                new Point2D(nodeCenterAbs.X + halfLen, nodeCenterAbs.Y + halfLen),
                new Point2D(nodeCenterAbs.X + halfLen, nodeCenterAbs.Y - halfLen)
            });
        }

        public SpaceGridNode GetNodeAtPos(IGridIndex position)
        {
            // Out-of-range indices throw ArgumentException rather than returning null.
            ThrowExceptionIfPositionIsInvalid(position.X, position.Y, position.Z);
            var result = _grid[position.X, position.Y, position.Z];
            // Lazy fill: a null cell is requested from the provider and stored. A null result is
            // stored too, so the provider is asked again on the next read.
            if (result == null)
            {
                result = _nodeProvider.GetSpaceGridNodeAt(position);
                this.SetNodeAtPos(position, result);
            }

            return result;
        }

        public SpaceGridNode GetNodeAtPos(int x, int y, int z)
        {
            return GetNodeAtPos(new GridIndex(x, y, z));
        }

        private void SetNodeAtPos(int x, int y, int z, SpaceGridNode node)
        {
            ThrowExceptionIfPositionIsInvalid(x, y, z);
            _grid[x, y, z] = node;
        }

        private void SetNodeAtPos(IGridIndex position, SpaceGridNode node)
        {
            SetNodeAtPos(position.X, position.Y, position.Z, node);
        }

        public IEnumerable<SpaceGridNode> GetNeighboringNodes(IGridIndex index, bool allowDiagonal)
        {
            // NeighborPositions has already fetched these nodes, so this selection reads them back
            // from the array.
            return this.NeighborPositions(index, allowDiagonal).Select(GetNodeAtPos);
        }

        public IEnumerable<IGridIndex> NeighborPositions(IGridIndex index, bool allowDiagonal)
        {
            // Six face neighbours; allowDiagonal adds the 12 edge neighbours and 8 corner
            // neighbours, 26 in all.
            var result = new List<IGridIndex>() {
                new GridIndex(index.X + 1, index.Y, index.Z),
                new GridIndex(index.X - 1, index.Y, index.Z),
                new GridIndex(index.X, index.Y + 1, index.Z),
                new GridIndex(index.X, index.Y - 1, index.Z),
                new GridIndex(index.X, index.Y, index.Z + 1),
                new GridIndex(index.X, index.Y, index.Z - 1)
            };

            // The extra nodes
            if (allowDiagonal)
            {
                result = result.Concat(new List<IGridIndex> {

                    // Diagonals in x/y direction
                    new GridIndex(index.X + 1, index.Y + 1, index.Z),
                    new GridIndex(index.X - 1, index.Y + 1, index.Z),
                    new GridIndex(index.X + 1, index.Y - 1, index.Z),
                    new GridIndex(index.X - 1, index.Y - 1, index.Z),

                    // Diagonals in x/z direction (upper layer x+1 or lower layer x-1)
                    new GridIndex(index.X + 1, index.Y, index.Z + 1),
                    new GridIndex(index.X - 1, index.Y, index.Z + 1),
                    new GridIndex(index.X + 1, index.Y, index.Z - 1),
                    new GridIndex(index.X - 1, index.Y, index.Z - 1),

                    // Diagonals in y/z direction (upper layer y+1 or lower layer y-1)
                    new GridIndex(index.X, index.Y + 1, index.Z + 1),
                    new GridIndex(index.X, index.Y - 1, index.Z + 1),
                    new GridIndex(index.X, index.Y + 1, index.Z - 1),
                    new GridIndex(index.X, index.Y - 1, index.Z - 1),

                    // Diagonals in xyz direction
                    new GridIndex(index.X + 1, index.Y + 1, index.Z + 1),
                    new GridIndex(index.X - 1, index.Y + 1, index.Z + 1),
                    new GridIndex(index.X + 1, index.Y - 1, index.Z + 1),
                    new GridIndex(index.X - 1, index.Y - 1, index.Z + 1),
                    new GridIndex(index.X + 1, index.Y + 1, index.Z - 1),
                    new GridIndex(index.X - 1, index.Y + 1, index.Z - 1),
                    new GridIndex(index.X + 1, index.Y - 1, index.Z - 1),
                    new GridIndex(index.X - 1, index.Y - 1, index.Z - 1)

                }).ToList();
            }

            // The bounds test runs first, so GetNodeAtPos cannot throw at the grid edge. The null
            // test then drops cells without a node, and in doing so it fetches and caches each
            // in-range neighbour.
            return result.Where(pos => IsIndexInsideGrid(pos) && GetNodeAtPos(pos) != null).ToList();
        }

        private void ThrowExceptionIfPositionIsInvalid(int x, int y, int z)
        {
            if (!IsIndexInsideGrid(x, y, z))
            {
                // The message gives each coordinate followed by the matching dimension in
                // parentheses.
                throw new ArgumentException($"Invalid position {x} ({Width}),{y} ({Height}),{z} ({Depth})");
            }
        }

        private bool IsIndexInsideGrid(int x, int y, int z)
        {
            if (x < 0 || x >= Width || y < 0 || y >= Height || z < 0 || z >= Depth)
            {
                return false;
            }

            return true;
        }

        public bool IsIndexInsideGrid(IGridIndex index)
        {
            return IsIndexInsideGrid(index.X, index.Y, index.Z);
        }

    }
}
