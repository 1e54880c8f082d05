using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Models;
using SyveRia.Models.Geometry;

namespace SyveRia.Extensions
{
    /// <summary>
    /// The square-cell grid of one room for the underfloor-heating room fill. Cell (0, 0) is
    /// centred on the origin point and cells are one pipe distance apart; the grid knows which
    /// cells lie outside the room, hold obstacles or lie next to walls, obstacles and external
    /// walls, and each cell's covered area.
    /// </summary>
    public class TravelingSalesManGrid2D
    {
        private readonly Dictionary<Int2, List<Int2>> _cellNeighborsFour;
        private readonly Dictionary<Int2, List<Int2>> _cellNeighborsEight;

        public TravelingSalesManGrid2D(List<LineSegment2D> outerPoints, int width, int height, HashSet<Int2> obstacles,
            HashSet<Int2> wallCellPoints, Int2 startPt, Int2 endPt, Point2D origin, Point2D originPt, double pipeDistance,
            HashSet<Int2> cellWithAreaPoints, HashSet<Int2> externalWallCellPoints, Dictionary<Int2, double> cellAreas,
            HashSet<Int2> intercellIndices, Dictionary<Int2, List<Int2>> cellNeighborsFour,
            Dictionary<Int2, List<Int2>> cellNeighborsEight, HashSet<Int2> nearObjectCells, int wallCellsOffset)
        {
            OuterEdges = outerPoints ?? new List<LineSegment2D>();
            Width = width;
            Height = height;
            CellsWithObstacles = obstacles ?? new HashSet<Int2>();
            CellsNearWalls = wallCellPoints ?? new HashSet<Int2>();
            StartPointCell = startPt;
            EnteringPointCell = endPt;
            ZeroCellCenter = origin;
            AbsoluteZeroCellCenter = originPt;
            CellSize = pipeDistance;
            OuterCells = cellWithAreaPoints ?? new HashSet<Int2>();
            CellsNearExternalWalls = externalWallCellPoints ?? new HashSet<Int2>();
            CellAreas = cellAreas ?? new Dictionary<Int2, double>();
            InnerCells = intercellIndices ?? new HashSet<Int2>();
            _cellNeighborsFour = cellNeighborsFour ?? new Dictionary<Int2, List<Int2>>();
            _cellNeighborsEight = cellNeighborsEight ?? new Dictionary<Int2, List<Int2>>();
            CellsNearObstacles = nearObjectCells ?? new HashSet<Int2>();
            WallCellsOffset = wallCellsOffset;
        }

        public int Width { get; }
        public int Height { get; }
        public double CellSize { get; }
        public List<LineSegment2D> OuterEdges { get; }
        public Point2D ZeroCellCenter { get; }
        public Point2D AbsoluteZeroCellCenter { get; }
        public int WallCellsOffset { get; }
        public int RoomClusterID { get; set; }

        public HashSet<Int2> OuterCells { get; }
        public HashSet<Int2> CellsWithObstacles { get; }
        public HashSet<Int2> CellsNearWalls { get; }
        public HashSet<Int2> CellsNearExternalWalls { get; }
        public HashSet<Int2> CellsNearObstacles { get; }
        public HashSet<Int2> InnerCells { get; }
        public Dictionary<Int2, double> CellAreas { get; }
        public Dictionary<int, HashSet<Int2>> ExtendedExternalWallAreaCells { get; set; } = new Dictionary<int, HashSet<Int2>>();
        public Dictionary<int, double> ExtendedExternalWallAreaLevelValues { get; set; } = new Dictionary<int, double>();
        public List<Int2> IntermediateCellsToPass { get; set; } = new List<Int2>();

        public Int2 StartPointCell { get; set; }
        public Int2 EnteringPointCell { get; set; }
        public Point2D EnteringPoint { get; set; }

        /// <summary>The covered area of all available cells (their cell area, or a full cell where none is known).</summary>
        public double FreeCellArea => GetAvailableCells().Sum(c => CellAreas.TryGetValue(c, out var area) ? area : CellSize * CellSize / 1e6);

        /// <summary>A cell lies in the region when it is in the grid and not outside the room.</summary>
        public bool IsInsideRegion(Int2 cell) => cell.X >= 0 && cell.Y >= 0 && cell.X < Width && cell.Y < Height && !OuterCells.Contains(cell);

        public bool HasObstacle(Int2 cell) => CellsWithObstacles.Contains(cell);

        /// <summary>The cells a route may pass: inside the region and free of obstacles.</summary>
        public List<Int2> GetAvailableCells()
        {
            var cells = new List<Int2>();
            for (var x = 0; x < Width; x++)
            for (var y = 0; y < Height; y++)
            {
                var cell = new Int2(x, y);
                if (IsInsideRegion(cell) && !HasObstacle(cell)) cells.Add(cell);
            }
            return cells;
        }

        public List<Int2> GetNeighbors(Int2 cell) => GetNeighbors(cell, HamiltonianBbAlgorithmData.NeighbourhoodType.VonNeumann);

        public List<Int2> GetNeighbors(Int2 cell, HamiltonianBbAlgorithmData.NeighbourhoodType type) => GetNeighbors(cell, (int)type);

        /// <summary>
        /// The 4 cells beside a cell, or with 8 also the diagonal ones, that lie in the grid.
        /// A known neighbour list is handed out as it is held, for reading only.
        /// </summary>
        public List<Int2> GetNeighbors(Int2 cell, int count)
        {
            var known = count == 8 ? _cellNeighborsEight : _cellNeighborsFour;
            if (known.TryGetValue(cell, out var neighbors)) return neighbors;

            var steps = new List<Int2> { new Int2(1, 0), new Int2(0, 1), new Int2(-1, 0), new Int2(0, -1) };
            if (count == 8) steps.AddRange(new[] { new Int2(1, 1), new Int2(-1, 1), new Int2(-1, -1), new Int2(1, -1) });
            return steps.Select(s => cell + s).Where(c => c.X >= 0 && c.Y >= 0 && c.X < Width && c.Y < Height).ToList();
        }

        /// <summary>The centre of a cell in absolute coordinates.</summary>
        public Point2D GetAbsolutePoint(Int2 cell) =>
            new Point2D(AbsoluteZeroCellCenter.X + cell.X * CellSize, AbsoluteZeroCellCenter.Y + cell.Y * CellSize);

        /// <summary>The cell whose centre is nearest to an absolute point (not clamped to the grid).</summary>
        public Int2 GetGridPointFromAbsolute(Point2D point) =>
            new Int2((int)Math.Round((point.X - AbsoluteZeroCellCenter.X) / CellSize), (int)Math.Round((point.Y - AbsoluteZeroCellCenter.Y) / CellSize));

        /// <summary>
        /// The grid cell nearest to an absolute point; with onlyAvailable the nearest cell a route may pass.
        /// </summary>
        public Int2 GetNearestCell(Point2D point, bool onlyAvailable = false)
        {
            var cell = GetGridPointFromAbsolute(point);
            var clamped = new Int2(Math.Min(Math.Max(cell.X, 0), Math.Max(Width - 1, 0)), Math.Min(Math.Max(cell.Y, 0), Math.Max(Height - 1, 0)));
            if (!onlyAvailable || (IsInsideRegion(clamped) && !HasObstacle(clamped))) return clamped;
            return GetAvailableCells().OrderBy(c => GetAbsolutePoint(c).DistanceTo(point)).DefaultIfEmpty(clamped).First();
        }

        /// <summary>The square of a cell in absolute coordinates.</summary>
        public Polygon2D GetCellPolygon(Int2 cell)
        {
            var centre = GetAbsolutePoint(cell);
            var half = CellSize / 2;
            return new Polygon2D(new Point2D(centre.X - half, centre.Y - half), new Point2D(centre.X + half, centre.Y - half),
                new Point2D(centre.X + half, centre.Y + half), new Point2D(centre.X - half, centre.Y + half));
        }

        /// <summary>
        /// The wall cell nearest to an absolute point among the walls of the given type (external
        /// walls for THICK, where the room has them). When the nearest one lies more than
        /// maxCellDistance cells away, the nearest available cell is taken instead.
        /// </summary>
        public Int2 GetCellNearWalls(Point2D point, WallType wallType, int maxCellDistance)
        {
            IEnumerable<Int2> candidates;
            switch (wallType)
            {
                case WallType.Wall:
                    candidates = CellsNearWalls;
                    break;
                case WallType.ExternalWall:
                    candidates = CellsNearExternalWalls;
                    break;
                case WallType.THICK:
                    candidates = CellsNearExternalWalls.Count > 0 ? CellsNearExternalWalls : CellsNearWalls;
                    break;
                default:
                    candidates = CellsNearWalls.Concat(CellsNearExternalWalls);
                    break;
            }

            var pointCell = GetGridPointFromAbsolute(point);
            var nearest = candidates.Where(c => !HasObstacle(c)).OrderBy(c => GetAbsolutePoint(c).DistanceTo(point)).FirstOrDefault();
            if (nearest == null || nearest.DistanceTo(pointCell) > maxCellDistance * Math.Sqrt(2) + WallCellsOffset)
            {
                return GetNearestCell(point, true);
            }
            return nearest;
        }

        /// <summary>The index of the room edge nearest to an absolute point; -1 when the grid has no edges.</summary>
        public int GetClosestEdge(Point2D point)
        {
            var closest = -1;
            var best = double.MaxValue;
            for (var i = 0; i < OuterEdges.Count; i++)
            {
                var distance = OuterEdges[i].ClosestPointTo(point).DistanceTo(point);
                if (distance < best)
                {
                    best = distance;
                    closest = i;
                }
            }
            return closest;
        }

        public int GetClosestEdge(Int2 cell) => GetClosestEdge(GetAbsolutePoint(cell));
    }
}
