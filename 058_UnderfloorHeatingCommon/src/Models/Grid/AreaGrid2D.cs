/*
 * Covers a room outline with square cells for pipe routing. BuildGrid validates the parameters and
 * shifts all geometry by the first corner of the room's bounding box. It then splits the room
 * edges into external-wall and ordinary-wall lines and fills the room row by row in two passes:
 * ThickerPipeDistance cells in the cold area near external walls, then PipeDistance cells
 * elsewhere. Each accepted cell is filed as a free or obstacle cell and tagged when it touches a
 * wall. Later steps link neighbors, classify cells around obstacles, rank cold cells by step
 * distance from external walls, and pick entry, start and corner cells; they read lists filled by
 * earlier steps, so their order matters.
 */
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Grid;
using SyveRia.Utils.MathNet;
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using MoreLinq.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Helpers;
using UnderfloorHeating.Common.Interfaces;

namespace UnderfloorHeating.Common.Models.Grid
{
    public class AreaGrid2D
    {
        #region Public Properties

        /// <summary>
        /// Cells whose box meets no obstacle. Only these become neighbors in UpdateNeiborCells, and
        /// only these count toward overlap in IsCellAreaAlreadyCovered. The capacity of maxNumCells
        /// is just a starting size.
        /// </summary>
        public List<GridCell> FreeAreaCells { get; set; } = new List<GridCell>(maxNumCells);
        /// <summary>
        /// Cells whose box meets at least one obstacle in the z band checked by
        /// GetObstaclesIntersectWithGridCell; their CellObjectID is the first such obstacle's
        /// ArrayID.
        /// </summary>
        public List<GridCell> ObstacleAreaCells { get; set; } = new List<GridCell>(maxNumCells);
        /// <summary>
        /// Filled by UpdateObstacleCellNeighbors with eight-direction neighbors of obstacle cells
        /// that are in neither near-wall list.
        /// </summary>
        public List<GridCell> NearObstacleAreaCells { get; set; } = new List<GridCell>(maxNumCells);
        /// <summary>
        /// Free cells touching an ordinary wall line, plus obstacle-cell neighbors whose obstacle
        /// was marked NearWall. The entering and start cells are picked from this list.
        /// </summary>
        public List<GridCell> NearWallCells { get; set; } = new List<GridCell>(maxNumCells);
        /// <summary>
        /// Free cells touching an external wall line, plus obstacle-cell neighbors of NearExtWall
        /// obstacles. They seed the cold-area search and are the candidates for corner cells.
        /// </summary>
        public List<GridCell> NearExternalWallCells { get; set; } = new List<GridCell>(maxNumCells);
        public List<GridCell> ExternalWallCornerCells { get; set; } = new List<GridCell>(maxNumCells);
        /// <summary>
        /// Key k holds the cold cells reached in k four-direction steps from the nearest
        /// NearExternalWallCells cell; key 0 holds those seed cells themselves.
        /// </summary>
        public Dictionary<int, HashSet<GridCell>> ColdAreaGridCells { get; set; } = new Dictionary<int, HashSet<GridCell>>();
        public GridCell StartPointCell { get; private set; }
        public GridCell EnteringPointCell { get; private set; }
        /// <summary>
        /// Room edges lying beside external walls, clipped to each wall's span, in shifted
        /// coordinates.
        /// </summary>
        public List<Line2D> NormalizedExternalWalls { get; private set; }
        public List<Point2D> NormalizedRoomAreaVertices { get; private set; }
        public UserParameters UserParameters { get; private set; }

        /// <summary>
        /// Its inset by DistanceFromWall on every side bounds the row-by-row cell scan.
        /// </summary>
        public (Point2D, Point2D) NormalizedBoundingBox { get; private set; }

        #endregion Public Properties

        #region Private Members

        private readonly IRoomGeometryService _roomGeometryService;
        /// <summary>
        /// Returns overlap areas of polygons; cell CoverArea stores this divided by 1e6, and in
        /// this class CoverArea is only tested for being positive.
        /// </summary>
        private readonly ICellAreaAndInterConnectionsService _cellAreaAndInterConnectionsService;

        /// <summary>
        /// Its first corner is the offset GetNormalizedPoint subtracts, so it must be set before
        /// any point is shifted.
        /// </summary>
        private (Point2D, Point2D) _originalBoundingBox;
        private Polygon2D _normalizedRoomAreaPolygon; 
        /// <summary>
        /// Room edges not matched to an external wall; cells touching them go to NearWallCells.
        /// </summary>
        private List<Line2D> _normalizedWalls;
        /// <summary>
        /// UpdateObstacleCellNeighbors indexes this list with a cell's CellObjectID, which comes
        /// from ArrayID, so the lookup treats ArrayID as the position in this list.
        /// </summary>
        private List<Obstacle> _normalizedObstacles;

        /// <summary>
        /// A candidate cell is rejected when nearby free cells cover more than this share of its
        /// square; for cell size 100 that is more than 2500 of 10000.
        /// </summary>
        private static readonly double maxOverlappingPercentage = 0.25;
        /// <summary>
        /// GenerateGridCells stops once more than this many cells have been added in one pass, so
        /// one pass adds at most 1001 cells.
        /// </summary>
        private static readonly int maxNumCells = 1000;

        #endregion Private Members

        #region Initialization

        /// <summary>
        /// Only stores the services; every list stays empty until BuildGrid runs.
        /// </summary>
        public AreaGrid2D(IRoomGeometryService roomGeometryService, ICellAreaAndInterConnectionsService cellAreaAndInterConnectionsService)
        {
            _roomGeometryService = roomGeometryService;
            _cellAreaAndInterConnectionsService = cellAreaAndInterConnectionsService;
        }

        // Copy Construtor
        public AreaGrid2D(AreaGrid2D other)
        {
            // Each list is new, but it holds the same GridCell objects as other, so changes to a
            // cell show in both grids.
            FreeAreaCells = other.FreeAreaCells.ToList();
            ObstacleAreaCells = other.ObstacleAreaCells.ToList();
            NearObstacleAreaCells = other.NearObstacleAreaCells.ToList();
            NearWallCells = other.NearWallCells.ToList();
            NearExternalWallCells = other.NearExternalWallCells.ToList();
            ExternalWallCornerCells = other.ExternalWallCornerCells.ToList();

            // The dictionary is new, but each HashSet value is the same set object as in other.
            foreach (var cell in other.ColdAreaGridCells)
            {
                if (ColdAreaGridCells.ContainsKey(cell.Key))
                {
                    ColdAreaGridCells[cell.Key] = cell.Value;

                    continue;
                }

                ColdAreaGridCells.Add(cell.Key, cell.Value);
            }

            // These cells, and UserParameters below, are shared references, not copies.
            StartPointCell = other.StartPointCell;
            EnteringPointCell = other.EnteringPointCell;
            // other must have completed BuildGrid, since ToList on these lists throws while they
            // are still null.
            NormalizedExternalWalls = other.NormalizedExternalWalls.ToList();
            NormalizedRoomAreaVertices = other.NormalizedRoomAreaVertices.ToList();
            UserParameters = other.UserParameters;
            NormalizedBoundingBox = other.NormalizedBoundingBox;
        }

        #endregion Initialization

        #region Public Methods

        /// <summary>
        /// Rebuilds the whole grid. The lists are cleared before validation, so a call that throws
        /// ArgumentException leaves them empty. That happens when the room area is missing or has
        /// fewer than 3 vertices, PipeDistance is meaningfully below 10, DistanceFromWall is
        /// negative or ThickerPipeDistance is not positive. The steps after the two scans depend on
        /// each other: neighbor links first, then obstacle neighbors (which can grow
        /// NearExternalWallCells), then the cold-area search that seeds from that list, and finally
        /// the entry, start and corner picks.
        /// </summary>
        public void BuildGrid(AutoRouterRoom room,
                              List<Obstacle> obstacles,
                              List<ExternalWall> externalWalls,
                              Point2D startPoint,
                              Point2D enteringPoint,
                              UserParameters userParameters,
                              RoutingParameters routingControlParams)
        {
            // clear grid
            ClearGrid();

            // Variables Definition
            UserParameters = userParameters;

            // Validations
            if ((room?.Area?.VertexCount ?? 0) < 3 ||
               userParameters.PipeDistance.MeaningfullyLessThan(10) ||
               userParameters.DistanceFromWall.MeaningfullyLessThan(0) ||
               userParameters.ThickerPipeDistance.MeaningfullyLessThanOrEqual(0))
                throw new ArgumentException();

            // Methods
            _originalBoundingBox = _roomGeometryService.GetBoundingBox(room.Area, false);
            // _originalBoundingBox, set just above, must exist before GetNormalizedPoint is used
            // on the next line.
            NormalizedBoundingBox = _roomGeometryService.GetBoundingBox(room.Area, true);
            NormalizedRoomAreaVertices = room.Area.Vertices.Select(pt => GetNormalizedPoint(pt)).ToList();

            _normalizedRoomAreaPolygon = new Polygon2D(NormalizedRoomAreaVertices.Select(pt => new Point2D(pt.X, pt.Y)).ToList());

            // Works in original coordinates on room.Area and the walls; the results are shifted
            // right after.
            var tempExtWalls = GetProjectedExternalWalls(room, externalWalls);

            NormalizedExternalWalls = tempExtWalls.Select(_elem => new Line2D(GetNormalizedPoint(_elem.StartPoint),
                                                                                GetNormalizedPoint(_elem.EndPoint)))
                                                    .ToList();

            // Unique endpoints of all external wall lines; Contains compares points exactly.
            var extWallPts = new List<Point2D>();

            foreach (var line in NormalizedExternalWalls)
            {
                if (!extWallPts.Contains(line.StartPoint))
                {
                    extWallPts.Add(line.StartPoint);
                }

                if (!extWallPts.Contains(line.EndPoint))
                {
                    extWallPts.Add(line.EndPoint);
                }
            }

            _normalizedWalls = new List<Line2D>();

            // An edge counts as an ordinary wall unless both its ends lie within 1 unit of some
            // external-wall endpoint. For example, edge (0,0)-(500,0) with endpoints (0.4,0) and
            // (500,0) present is left out. The two nearest endpoints may come from different
            // walls.
            foreach (var roomLine in _normalizedRoomAreaPolygon.Edges)
            {
                var roomEdge = new Line2D(roomLine.StartPoint, roomLine.EndPoint);

                if (extWallPts.Count > 0)
                {
                    // OrderBy then First gives the smallest distance from the edge start to any
                    // endpoint.
                    var distToStartPt = extWallPts
                                .Select(_pt => ( _pt, _pt.DistanceTo(roomLine.StartPoint)))
                                .OrderBy(_elem => _elem.Item2)
                                .First().Item2; 

                    var distToEndPt = extWallPts
                               .Select(_pt => ( _pt, _pt.DistanceTo(roomLine.EndPoint)))
                               .OrderBy(_elem => _elem.Item2)
                               .First().Item2;

                    if (!((distToStartPt < 1) && (distToEndPt < 1)))
                    {
                        _normalizedWalls.Add(roomEdge);
                    }
                }
                else
                {
                    // With no external walls, every room edge is an ordinary wall.
                    _normalizedWalls.Add(roomEdge);
                }
            }

            // Inset by DistanceFromWall: a box (0,0)-(4000,3000) with DistanceFromWall 150 gives
            // (150,150)-(3850,2850).
            var boundryOfInterest = 
                (new Point2D(NormalizedBoundingBox.Item1.X + UserParameters.DistanceFromWall, 
                             NormalizedBoundingBox.Item1.Y + UserParameters.DistanceFromWall), 
                 new Point2D(NormalizedBoundingBox.Item2.X - UserParameters.DistanceFromWall,
                             NormalizedBoundingBox.Item2.Y - UserParameters.DistanceFromWall));

            // Obstacles are shifted into grid coordinates in input order, keeping type, z range
            // and ids.
            _normalizedObstacles = obstacles
                                .Select(obj => Obstacle.FromPolygon(
                                        new Polygon2D(obj.Polygon2D.Vertices.
                                                      Select(p => GetNormalizedPoint(p)).ToArray()),
                                        obj.Type, obj.HiZ, obj.LoZ, obj.DifficultyLevel, obj.Id, 
                                        obj.Description, obj.ArrayID))
                                .ToList();

            // First pass: cells of ThickerPipeDistance starting at the inset corner, accepting
            // only cold-area cells.
            var startGridCell = new GridCell(boundryOfInterest.Item1, UserParameters.ThickerPipeDistance);
            startGridCell.CoverArea = _cellAreaAndInterConnectionsService.CalculateIntersectionArea(startGridCell.CellBox, _normalizedRoomAreaPolygon) / (1e6);
            GenerateGridCells(boundryOfInterest, startGridCell, true);

            // Second pass: cells of PipeDistance that skip cold-area cells and anything already
            // more than 25% covered by first-pass cells.
            startGridCell = new GridCell(boundryOfInterest.Item1, UserParameters.PipeDistance);
            startGridCell.CoverArea = _cellAreaAndInterConnectionsService.CalculateIntersectionArea(startGridCell.CellBox, _normalizedRoomAreaPolygon) / (1e6);

            GenerateGridCells(boundryOfInterest, startGridCell, false);

            // Neighbor links must exist before the next two steps, which walk
            // GetEightDirectionNeighborCells and GetFourDirectionNeighborCells.
            UpdateNeiborCells();

            UpdateObstacleCellNeighbors();

            UpdateColdAreaCells();

            // The nearest NearWallCells cell with more than 2 four-direction neighbors is used;
            // this throws if no cell qualifies.
            EnteringPointCell = GetCellNearWalls(GetNormalizedPoint(enteringPoint), WallType.Wall, 2);
            StartPointCell = GetCellNearWalls(GetNormalizedPoint(startPoint), WallType.Wall, 2);

            // Corner cells are found after all cell lists are final, since they are chosen from
            // NearExternalWallCells.
            foreach (var extWall in NormalizedExternalWalls)
            {
                GetExternalWallCorners(extWall);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// The lists are cleared in place; StartPointCell and EnteringPointCell are only replaced
        /// later in BuildGrid.
        /// </summary>
        private void ClearGrid()
        {
            FreeAreaCells.Clear();
            ObstacleAreaCells.Clear();
            NearObstacleAreaCells.Clear();
            NearWallCells.Clear();
            NearExternalWallCells.Clear();
            ExternalWallCornerCells.Clear();
            ColdAreaGridCells.Clear();
        }

        /// <summary>
        /// Scans the inset box row by row with one cell object that GetNextPoint moves in place. A
        /// position is kept only if its cold-area status matches flagSelectColdArea, its Point lies
        /// in the room, and it is not already covered. The scan ends when the cell passes the top
        /// edge (Point becomes null) or after more than maxNumCells additions.
        /// </summary>
        private void GenerateGridCells((Point2D, Point2D) boundryOfInterest, GridCell startingCell, bool flagSelectColdArea)
        {
            var _d = UserParameters.PipeDistance;

            if (flagSelectColdArea)
                _d = UserParameters.ThickerPipeDistance;

            // cCellPoint is the same object as startingCell and is changed on every step.
            var cCellPoint = startingCell;

            var flagContinue = true;
            var countAdd = 0;

            while (flagContinue)
            {
                if (cCellPoint.Point == null)
                {
                    flagContinue = false;
                }
                else
                {
                    // Cold status is tested first, so positions belonging to the other pass are
                    // skipped without the costlier overlap test.
                    bool isInColdArea = IsCellInColdArea(cCellPoint);

                    if (isInColdArea != flagSelectColdArea)
                    {
                        cCellPoint = GetNextPoint(cCellPoint, boundryOfInterest, _d);
                    }
                    else if (IsCellOutsideArea(cCellPoint))
                    {
                        cCellPoint = GetNextPoint(cCellPoint, boundryOfInterest, _d);
                    }
                    else if (IsCellAreaAlreadyCovered(cCellPoint))
                    {
                        cCellPoint = GetNextPoint(cCellPoint, boundryOfInterest, _d);
                    }
                    else
                    {
                        // AddGridCell stores a copy, since the scanning object is changed again on
                        // the next line.
                        AddGridCell(cCellPoint, isInColdArea);

                        cCellPoint = GetNextPoint(cCellPoint, boundryOfInterest, _d);
                        countAdd++;

                        // The add limit is only checked after an addition; rejected positions keep
                        // looping until the top edge.
                        if (countAdd > maxNumCells || cCellPoint.Point == null)
                        {
                            flagContinue = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Files a copy of the cell as an obstacle or free cell and sets, as a side effect, the
        /// PositioningType of every obstacle it meets. An obstacle on an external wall is always
        /// set to NearExtWall. On an ordinary wall, only obstacles still Unspecified become
        /// NearWall, so NearExtWall is never downgraded. Obstacle cells never enter the near-wall
        /// lists here.
        /// </summary>
        private void AddGridCell(GridCell inputCell, bool isInsideColdArea)
        {
            var nCell = new GridCell(inputCell) { IsInColdArea = isInsideColdArea };

            var obstacles = GetObstaclesIntersectWithGridCell(inputCell);

            // The scanning cell and the copy share the same box, so either can be tested.
            bool isOnExtWall = IsCellOnBorderLine(inputCell, NormalizedExternalWalls);
            bool isOnWall = IsCellOnBorderLine(inputCell, _normalizedWalls);

            if (obstacles.Count > 0)
            {
                nCell.CellObjectID = obstacles.First().ArrayID;

                if (isOnExtWall)
                {
                    obstacles.ForEach(o => o.PositioningType = ObstaclePositioningType.NearExtWall);
                }
                else if (isOnWall)
                {
                    obstacles = obstacles.Where(obs => obs.PositioningType == ObstaclePositioningType.Unspecified).ToList();

                    obstacles.ForEach(o => o.PositioningType = ObstaclePositioningType.NearWall);
                }

                ObstacleAreaCells.Add(nCell);
            }
            else
            {
                // A free cell touching both kinds of wall goes only into NearExternalWallCells.
                FreeAreaCells.Add(nCell);

                if (isOnExtWall)
                {
                    NearExternalWallCells.Add(nCell);
                }
                else if (isOnWall)
                {
                    NearWallCells.Add(nCell);
                }
            }
        }

        /// <summary>
        /// Advances by _d along X; once x reaches the right bound it wraps to the left bound and
        /// the next row. With bounds (150,150)-(3850,2850) and _d 200, x 3750 becomes 3950, which
        /// is at least 3850, so the cell moves to x 150 and y + 200 with i 0 and j + 1. Past the
        /// top bound Point becomes null, ending the scan.
        /// </summary>
        private GridCell GetNextPoint(GridCell cCellPoint, (Point2D, Point2D) boundryPoint, double _d)
        {
            var x = cCellPoint.Point.Value.X + _d;
            var y = cCellPoint.Point.Value.Y;
            var i = cCellPoint.Index.X + 1;
            var j = cCellPoint.Index.Y;

            if (x >= boundryPoint.Item2.X)
            {
                x = boundryPoint.Item1.X;
                y += _d;
                i = 0;
                j++;
            }

            // Size, area and box are reset first, so a cell past the top edge carries no stale
            // box.
            cCellPoint.Index = new Int2(i, j);
            cCellPoint.CellSize = _d;
            cCellPoint.CoverArea = 0;
            cCellPoint.CellBox = null;

            if (y < boundryPoint.Item2.Y)
            {
                cCellPoint.Point = new Point2D(x, y);

                cCellPoint.CellBox = cCellPoint.CalculateCellBoxArea();

                cCellPoint.CoverArea = _cellAreaAndInterConnectionsService.CalculateIntersectionArea(cCellPoint.CellBox, _normalizedRoomAreaPolygon) / (1e6);

            }
            else
            {
                cCellPoint.Point = null;
            }

            return cCellPoint;
        }

        /// <summary>
        /// Links each free and obstacle cell to up to 20 nearest free cells within a distance
        /// threshold, filing each one into the direction slot GetClosestKeyNeighborTo picks for its
        /// angle. The threshold is 2 * CellSize between cells of the same cold status. Cells of
        /// mixed status use both sizes: with sizes 200 and 100, a cold cell reaches 1.5*200+0.5*100
        /// = 350 and a non-cold cell reaches 0.5*200+2*100 = 300.
        /// </summary>
        private void UpdateNeiborCells()
        {
            var maxCellSize = Math.Max(UserParameters.ThickerPipeDistance, UserParameters.PipeDistance);
            var minCellSize = Math.Min(UserParameters.ThickerPipeDistance, UserParameters.PipeDistance);

            // In degrees, rounded: ThickerPipeDistance 200 and PipeDistance 100 give
            // atan2(200,100) = 63.43, so 63; equal sizes give 45.
            var minAngle = Math.Round(180 / Math.PI * Math.Atan2(UserParameters.ThickerPipeDistance, UserParameters.PipeDistance));

            FreeAreaCells.Concat(ObstacleAreaCells).ToList().ForEach(cCell =>
            {
                // For a free cell, the list includes the cell itself at distance 0, which the n_d
                // > 0 test later skips.
                var orderedCells = FreeAreaCells
                                .Select(_cell => (_cell, _cell.Point.Value.DistanceTo(cCell.Point.Value), (cCell.Point.Value.VectorTo(_cell.Point.Value)).Normalize()))
                                .OrderBy(_cell => _cell.Item2)
                                .ToList();

                orderedCells = orderedCells.Take(Math.Min(20, orderedCells.Count)).ToList();

                foreach (var tp in orderedCells)
                {
                    (var n_cell, var n_d, var n_vec) = (tp.Item1, tp.Item2, tp.Item3);

                    var n_angle = CommonFunctions.GetAngleOfUnitVector(n_vec);
                    var closestRadius = cCell.GetClosestKeyNeighborTo(n_angle);

                    var criteriaDistance = 2 * cCell.CellSize;
                    if (cCell.IsInColdArea != n_cell.IsInColdArea)
                    {
                        // Case to A large CELL
                        if (cCell.IsInColdArea && (!n_cell.IsInColdArea))
                        {
                            criteriaDistance = 1.5 * maxCellSize + 0.5 * minCellSize;
                        }
                        // Case to small cell
                        else if ((!cCell.IsInColdArea) && n_cell.IsInColdArea)
                        {
                            criteriaDistance = 0.5 * maxCellSize + 2 * minCellSize;
                        }
                    }

                    if (n_d <= criteriaDistance)
                    {
                        if (n_d > 0)
                        {
                            // RadiusNeighborCells keeps every cell within the threshold, whatever
                            // its slot.
                            if (!cCell.RadiusNeighborCells.Contains(n_cell))
                            {
                                cCell.RadiusNeighborCells.Add(n_cell);
                            }

                            // Once one neighbor in range differs in cold status, IsConnectionCell
                            // stays true.
                            if (!cCell.IsConnectionCell)
                            {
                                cCell.IsConnectionCell = cCell.IsInColdArea == n_cell.IsInColdArea ? false : true;
                            }

                            var flag_add_new_neighbor = false;
                            // Within one direction slot, a nearer cell at a similar angle (less
                            // than minAngle apart around the circle) replaces the farther one. An equally far cell,
                            // or one at a clearly different angle, is added next to it.
                            if (cCell.NeighborCells[closestRadius] != null)
                            {
                                // Cells to drop are collected first and removed after the loop, so
                                // the slot list is not changed while it is being walked.
                                var removingCells = new List<GridCell>();

                                cCell.NeighborCells[closestRadius].ForEach(_n_c =>
                                {
                                    var pre_dist = _n_c.Point.Value.DistanceTo(cCell.Point.Value);
                                    var pre_angle = CommonFunctions.GetAngleOfUnitVector((cCell.Point.Value.VectorTo(_n_c.Point.Value)).Normalize());
                                    // Angles are compared around the circle, so 350 and 5 are 15 apart.
                                    var angle_diff = Math.Min(Math.Abs(pre_angle - n_angle), 360 - Math.Abs(pre_angle - n_angle));

                                    // One qualifying entry is enough to add the new cell, so it is
                                    // dropped only when every entry in the slot is strictly nearer
                                    // at a similar angle. Distances are compared exactly.
                                    if (n_d < pre_dist && (angle_diff < minAngle))
                                    {
                                        removingCells.Add(_n_c);
                                        flag_add_new_neighbor = true;
                                    }
                                    else if ((n_d == pre_dist) || (angle_diff >= minAngle))
                                    {
                                        flag_add_new_neighbor = true;
                                    }
                                });

                                if (removingCells.Count > 0)
                                {
                                    // Except also removes any duplicate entries from the slot.
                                    cCell.NeighborCells[closestRadius] = cCell.NeighborCells[closestRadius].Except(removingCells).ToList();
                                }
                            }
                            else
                            {
                                flag_add_new_neighbor = true;
                                cCell.NeighborCells[closestRadius] = new List<GridCell>();
                            }

                            if (flag_add_new_neighbor)
                            {
                                cCell.NeighborCells[closestRadius].Add(n_cell);
                            }
                        }
                    }
                }
            });

            // Called only for their effect on each free cell; obstacle cells are not included and
            // the returned lists are ignored.
            FreeAreaCells.ForEach(_cell =>
            {
                _cell.GetFourDirectionNeighborCells();
                _cell.GetEightDirectionNeighborCells();
            });
        }

        /// <summary>
        /// Each eight-direction neighbor of an obstacle cell is filed by its obstacle's
        /// PositioningType: NearExtWall goes to NearExternalWallCells, NearWall to NearWallCells,
        /// anything else to NearObstacleAreaCells. A negative CellObjectID also gives
        /// NearObstacleAreaCells. A cell already in one of these three lists is skipped, so the
        /// first filing wins.
        /// </summary>
        private void UpdateObstacleCellNeighbors()
        {
            ObstacleAreaCells.ForEach(obsCell =>
            {
                foreach (var cell in obsCell.GetEightDirectionNeighborCells())
                {
                    if (!NearObstacleAreaCells.Any(_elem => _elem.Equals(cell)) &&
                        !NearExternalWallCells.Any(_elem => _elem.Equals(cell)) &&
                        !NearWallCells.Any(_elem => _elem.Equals(cell)))
                    {
                        if (obsCell.CellObjectID >= 0)
                        {
                            if (_normalizedObstacles[obsCell.CellObjectID].PositioningType == ObstaclePositioningType.NearExtWall)
                            {
                                NearExternalWallCells.Add(cell);
                            }
                            else if (_normalizedObstacles[obsCell.CellObjectID].PositioningType == ObstaclePositioningType.NearWall)
                            {
                                NearWallCells.Add(cell);
                            }
                            else
                            {
                                NearObstacleAreaCells.Add(cell);
                            }
                        }
                        else
                        {
                            NearObstacleAreaCells.Add(cell);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Breadth-first search from all NearExternalWallCells through four-direction neighbors,
        /// entering only cold-area cells. FIFO order via RemoveAt(0) means each cell is recorded at
        /// its smallest step count: a seed gets 0, its cold neighbor 1, that cell's unvisited cold
        /// neighbor 2.
        /// </summary>
        private void UpdateColdAreaCells()
        {
            var visitedCells = new List<GridCell>();
            var waitingQueue = new List<(int, GridCell)>();

            foreach (var cell in NearExternalWallCells)
            {
                // Seeds are marked visited at once, so no seed is queued again at a larger
                // distance.
                waitingQueue.Add((0, cell));
                visitedCells.Add(cell);
            }

            while (waitingQueue.Count > 0)
            {
                (int dist, GridCell refCell) = waitingQueue[0];
                waitingQueue.RemoveAt(0);

                if (dist >= 0)
                {
                    if (ColdAreaGridCells.ContainsKey(dist))
                    {
                        ColdAreaGridCells[dist].Add(refCell);
                    }
                    else
                    {
                        ColdAreaGridCells[dist] = new HashSet<GridCell>() { refCell };
                    }
                }

                foreach (var nCell in refCell.GetFourDirectionNeighborCells())
                {
                    if (!visitedCells.Any(_c => _c.Equals(nCell)))
                    {
                        if (nCell.IsInColdArea)
                        {
                            waitingQueue.Add((dist + 1, nCell));

                            // Marking on enqueue rather than on dequeue keeps each cell in a
                            // single ring.
                            visitedCells.Add(nCell);
                        }
                    }
                }
            }

            visitedCells.Clear();

            waitingQueue.Clear();
        }

        /// <summary>
        /// Adds, without duplicates, the cell at the wall's start corner, then cells nearest to
        /// each vertex of every obstacle crossing the wall, then the cell at the end corner.
        /// </summary>
        private void GetExternalWallCorners(Line2D extWall)
        {
            // Direction points from start to end; the end corner uses its negation, so both probes
            // run along the wall from their corner toward the other end.
            var startCornerCell = GetEdgeCornerCell(extWall.StartPoint, extWall.Direction);

            if (startCornerCell != null && !ExternalWallCornerCells.Any(_c => _c.Equals(startCornerCell)))
            {
                ExternalWallCornerCells.Add(startCornerCell);
            }

            var interSectingNormalizedObstacles = _normalizedObstacles.Where(_obj => CommonFunctions.IsPolygonIntersectWithLine(_obj.Polygon2D, new List<Line2D>() { extWall })).ToList();

            var obsracleIntersectingCorners = new List<GridCell>();

            if (interSectingNormalizedObstacles.Count > 0)
            {
                interSectingNormalizedObstacles.ForEach(_obj =>
                {
                    var vertices = _obj.Polygon2D.Vertices.ToList();

                    // Vertices are visited starting from the one nearest the wall start; with 4
                    // vertices and closest_idx 2 the order is 2, 3, 0, 1.
                    int closest_idx = vertices.IndexOf(_obj.Polygon2D.Vertices.OrderBy(e => e.DistanceTo(extWall.StartPoint)).First());

                    for (int _vIdx = 0; _vIdx < vertices.Count; _vIdx++)
                    {
                        Point2D _v = vertices[(_vIdx + closest_idx) % vertices.Count];

                        // Every vertex maps to its nearest NearExternalWallCells cell, even a
                        // vertex far from the wall; First throws if that list is empty.
                        GridCell _closest_cell = NearExternalWallCells.OrderBy(_cell => _v.DistanceTo(_cell.Point.Value)).First();

                        if (!obsracleIntersectingCorners.Any(_c => _c.Equals(_closest_cell)))
                        {
                            obsracleIntersectingCorners.Add(_closest_cell);
                        }
                    }
                });
            }

            obsracleIntersectingCorners.ForEach(_cell =>
            {
                if (!ExternalWallCornerCells.Any(_c => _c.Equals(_cell)))
                {
                    ExternalWallCornerCells.Add(_cell);
                }
            });

            var endCornerCell = GetEdgeCornerCell(extWall.EndPoint, -extWall.Direction);

            if (endCornerCell != null && !ExternalWallCornerCells.Any(_c => _c.Equals(endCornerCell)))
            {
                ExternalWallCornerCells.Add(endCornerCell);
            }
        }

        /// <summary>
        /// True when the cell box meets any given line or, failing that, when one of its
        /// four-direction neighbor cells lying outside the room meets one. The second test catches
        /// walls just past a cell that stops short of them.
        /// </summary>
        private bool IsCellOnBorderLine(GridCell inputCell, List<Line2D> wallLine)
        {
            var isOnBorderLine = CommonFunctions.IsPolygonIntersectWithLine(inputCell.CellBox, wallLine);

            if (!isOnBorderLine)
            {
                isOnBorderLine = inputCell.GetAllFourDirectionNeighborCells().Where(nextCell => IsCellOutsideArea(nextCell))
                                        .Any(nextCell => CommonFunctions.IsPolygonIntersectWithLine(nextCell.CellBox, wallLine));

            }

            return isOnBorderLine;
        }

        /// <summary>
        /// A cell is cold when it touches an external wall line or its midpoint is closer than
        /// ColdAreaDistance to any external wall segment. With ColdAreaDistance 1000, a midpoint
        /// 800 from a wall is cold. With no external walls no cell is cold, so the first pass adds
        /// nothing.
        /// </summary>
        private bool IsCellInColdArea(GridCell cCellPoint)
        {
            if (IsCellOnBorderLine(cCellPoint, NormalizedExternalWalls))
                return true;

            for (int extWallIdx = 0; extWallIdx < NormalizedExternalWalls.Count; extWallIdx++)
            {
                var dist = GetClosestDistanceToLine(NormalizedExternalWalls[extWallIdx], cCellPoint.GetMidPoint());
                if (dist >= 0 && dist < UserParameters.ColdAreaDistance)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only the cell's Point is tested, not its midpoint, so a cell whose Point is inside
        /// counts as inside even if part of its box is outside.
        /// </summary>
        private bool IsCellOutsideArea(GridCell _cell)
        {
            return !(_normalizedRoomAreaPolygon.EnclosesPoint(_cell.Point.Value));
        }

        /// <summary>
        /// Rejects a cell whose box misses the room (CoverArea not positive). Otherwise it sums the
        /// overlap of the box with the boxes of the 10 nearest other free cells. For size 100, two
        /// overlaps of 1500 give 3000 / 10000 = 0.3, above 0.25, so the cell is rejected. Obstacle
        /// cells are not counted.
        /// </summary>
        private bool IsCellAreaAlreadyCovered(GridCell _cell)
        {
            var maxCheckingAreaCells = 10;

            if (_cell.CoverArea <= 0)
            {
                return true;
            }

            if (FreeAreaCells.Count == 0)
            {
                return false;
            }
            else
            {
                var checkingCells = FreeAreaCells
                                    .Where(_c => !_c.Equals(_cell))
                                    .OrderBy(_c =>
                                    {
                                        return _c.Point.Value.DistanceTo(_cell.Point.Value);
                                    })
                                    .Take(maxCheckingAreaCells);

                var _coveredArea = 0.0;

                checkingCells.ForEach(_c => _coveredArea += _cellAreaAndInterConnectionsService.CalculateIntersectionArea(_c.CellBox, _cell.CellBox));

                if ((_coveredArea / (_cell.CellSize * _cell.CellSize)) > maxOverlappingPercentage)
                {
                    return true;
                }
            }

            return false;
        }

        private Point2D GetNormalizedPoint(Point2D pt)
        {
            return new Point2D(pt.X - _originalBoundingBox.Item1.X, pt.Y - _originalBoundingBox.Item1.Y);
        }

        /// <summary>
        /// The closest point is clamped to the segment, so this is the distance to the segment, not
        /// to the infinite line.
        /// </summary>
        private double GetClosestDistanceToLine(Line2D line2D, Point2D point2D)
        {
            return line2D.ClosestPointTo(point2D, true).DistanceTo(point2D);
        }

        /// <summary>
        /// For each external wall, takes room edges within 5 degrees of parallel whose start point
        /// lies within ThickerPipeDistance + DistanceFromWall + 1 of the wall (351 for 200 and
        /// 150). It then projects the wall's endpoints onto each such edge, clamped to it. Edge
        /// (0,0)-(4000,0) beside wall (1000,-100)-(3000,-100) yields (1000,0)-(3000,0). Zero-length
        /// results are dropped, and a null wall list gives an empty result.
        /// </summary>
        private List<LineSegment2D> GetProjectedExternalWalls(AutoRouterRoom room, List<ExternalWall> externalWalls)
        {
            var maxCellPtDistanceToWall = UserParameters.ThickerPipeDistance + UserParameters.DistanceFromWall + 1;

            return (externalWalls ?? new List<ExternalWall>()).SelectMany(extWall =>
            {
                var extWallLineSegment = new LineSegment2D(extWall.InnerLine.StartPoint, extWall.InnerLine.EndPoint);

                var roomLinesParallelToExtWall = room.Area.Edges.Where(roomLine =>
                {
                    var _closestPointFromSegmentToSourcePoint = extWallLineSegment.ClosestPointTo(roomLine.StartPoint);

                    return roomLine.IsParallelTo(extWallLineSegment, Angle.FromDegrees(5)) &&
                    roomLine.StartPoint.DistanceTo(_closestPointFromSegmentToSourcePoint).MeaningfullyLessThanOrEqual(maxCellPtDistanceToWall);


                }).ToList();

                var projectedPoints = roomLinesParallelToExtWall.Select(roomLine =>
                {
                    var roomLine2D = new Line2D(roomLine.StartPoint, roomLine.EndPoint);

                    var pt1 = roomLine2D.ClosestPointTo(extWallLineSegment.StartPoint, true);
                    var pt2 = roomLine2D.ClosestPointTo(extWallLineSegment.EndPoint, true);

                    return (pt1, pt2);

                }).Where(i => i.Item1.DistanceTo(i.Item2).MeaningfullyGreaterThan(0))
                .Select(i => new LineSegment2D(i.Item1, i.Item2));
                return projectedPoints.ToList();
            }).ToList();
        }

        /// <summary>
        /// Keeps obstacles whose polygon meets the cell box and whose LoZ..HiZ range passes
        /// GeometryHelpers.IsInRange against the fixed band -100..100 in either argument order.
        /// </summary>
        private List<Obstacle> GetObstaclesIntersectWithGridCell(GridCell cCellPoint)
        {
            var loZ = -100;
            var hiZ = 100;

            return _normalizedObstacles.Where(obstacle =>
            {
                return GeometryHelpers.PolygonsIntersect(obstacle.Polygon2D, cCellPoint.CellBox) &&
                        (GeometryHelpers.IsInRange(loZ, hiZ, obstacle.LoZ, obstacle.HiZ)
                        || (GeometryHelpers.IsInRange(obstacle.LoZ, obstacle.HiZ, loZ, hiZ)));

            }).ToList();
        }

        private GridCell GetClosestCellToPoint(Point2D pt)
        {
            // Nearest free cell by Point; First throws when there are no free cells.
            return FreeAreaCells.OrderBy(cell => pt.DistanceTo(cell.Point.Value)).First();
        }

        /// <summary>
        /// Picks the search list by wall type (any joins both lists, unknown types fall back to
        /// NearWallCells). It keeps cells with more than minNeighbor four-direction neighbors and
        /// returns the one nearest to pt. MinBy yields all tied cells and First takes the first; it
        /// throws if none qualify.
        /// </summary>
        private GridCell GetCellNearWalls(Point2D pt,
                                          WallType targetWall,
                                          int minNeighbor = 1)
        {
            List<GridCell> searchingCells;

            switch (targetWall)
            {
                case WallType.any:
                    searchingCells = NearWallCells.Concat(NearExternalWallCells).ToList();
                    break;

                case WallType.Wall:
                    searchingCells = NearWallCells;
                    break;

                case WallType.ExternalWall:
                    searchingCells = NearExternalWallCells;
                    break;

                default:
                    searchingCells = NearWallCells;
                    break;
            }

            return searchingCells.Where(_cell => _cell.GetFourDirectionNeighborCells().Count > minNeighbor)
                                .MinBy(_cell => pt.DistanceTo(_cell.Point.Value))
                                .First();
        }

        /// <summary>
        /// Builds a probe segment of length ThickerPipeDistance from the corner along edgeDir. It
        /// returns the NearExternalWallCells cell nearest to the corner among those
        /// IsCellOnBorderLine matches against the probe, or null when none match.
        /// </summary>
        private GridCell GetEdgeCornerCell(Point2D cornerPoint, Vector2D edgeDir)
        {
            var cordLength = UserParameters.ThickerPipeDistance;

            var p_line_corner = new List<Line2D>() { new Line2D(cornerPoint, new Point2D(cornerPoint.X + edgeDir.X * cordLength, cornerPoint.Y + edgeDir.Y * cordLength)) };

            var retIntersectionCells = new List<GridCell>();

            NearExternalWallCells.ForEach(_c =>
            {
                if (IsCellOnBorderLine(_c, p_line_corner))
                {
                    retIntersectionCells.Add(_c);
                }
            });

            if (retIntersectionCells.Count > 0)
            {
                return retIntersectionCells.OrderBy(_c => _c.Point.Value.DistanceTo(cornerPoint)).First();
            }

            return null;
        }

        #endregion Private Methods
    }
}
