/*
 * Builds the cell grid that pipe routing searches over for one room, sized from the pipe spacing.
 * The steps run in a fixed order: check the input, choose a cell size, get normalized room
 * dimensions, then mark outside, external-wall, wall, obstacle and near-obstacle cells. Each
 * service receives the sets made by the earlier ones. The method then computes cell areas and
 * neighbour maps, and may remap boundary cells onto cells with positive area. Finally it builds a
 * TravelingSalesManGrid2D and adds extended external-wall data, corner cells and the entry and
 * start cells to it.
 */
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Enums;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Helpers;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;
using MathNet.Spatial.Euclidean;
using ClipperLib;

namespace UnderfloorHeating.Common.Services
{
    public class TravelingSalesManGridBuilder : ITravelingSalesManGridBuilder
    {
        private readonly IObstacleCheckerFactory _obstacleCheckerFactory;
        private readonly IRoomDimensionDataService _roomDimensionDataService;
        private readonly IOutsideCellService _outsideCellService;
        private readonly IExternalWallCellService _externalWallCellService;
        private readonly IWallCellService _wallCellService;
        private readonly IObstacleCellService _obstacleCellService;
        private readonly INearObstacleCellService _nearObstacleCellService;
        private readonly ICellAreaAndInterConnectionsService _cellAreaAndInterConnectionsService;
        private readonly IObstaclePositioningService _obstaclePositioningService;
        private readonly IExtendedExtWallAreaCellCalculator _extWallAreaCellCalculator;
        private readonly IExtendedExternalWallAreaValueCalculator _extendedExternalWallAreaValueCalculator;
        private readonly IRoomGeometryService _roomGeometryService;

        /// <summary>
        /// Stores each dependency as given, with no checks; the builder keeps no other state, so
        /// all per-room data stays local to BuildGrid.
        /// </summary>
        public TravelingSalesManGridBuilder(IObstacleCheckerFactory obstacleCheckerFactory, IRoomDimensionDataService roomDimensionDataService, IOutsideCellService outsideCellService, IExternalWallCellService externalWallCellService, IWallCellService wallCellService, IObstacleCellService obstacleCellService, INearObstacleCellService nearObstacleCellService, ICellAreaAndInterConnectionsService cellAreaAndInterConnectionsService, IObstaclePositioningService obstaclePositioningService, IExtendedExtWallAreaCellCalculator extWallAreaCellCalculator, IExtendedExternalWallAreaValueCalculator extendedExternalWallAreaValueCalculator, IRoomGeometryService roomGeometryService)
        {
            _obstacleCheckerFactory = obstacleCheckerFactory;
            _roomDimensionDataService = roomDimensionDataService;
            _outsideCellService = outsideCellService;
            _externalWallCellService = externalWallCellService;
            _wallCellService = wallCellService;
            _obstacleCellService = obstacleCellService;
            _nearObstacleCellService = nearObstacleCellService;
            _cellAreaAndInterConnectionsService = cellAreaAndInterConnectionsService;
            _obstaclePositioningService = obstaclePositioningService;
            _extWallAreaCellCalculator = extWallAreaCellCalculator;
            _extendedExternalWallAreaValueCalculator = extendedExternalWallAreaValueCalculator;
            _roomGeometryService = roomGeometryService;
        }

        /// <summary>
        /// Throws ArgumentException, with no message, for invalid input; userParameters and
        /// routingControlParams are dereferenced without null checks, while a null room is caught
        /// by the vertex-count test.
        /// </summary>
        public TravelingSalesManGrid2D BuildGrid(AutoRouterRoom room, List<Obstacle> obstacles, 
            Point2D startPoint, Point2D enteringPoint, List<ExternalWall> externalWalls, 
            RoutingParameters routingControlParams, UserParameters userParameters)
        {
            // Rejects a null room or one with fewer than three area vertices, a pipe distance
            // meaningfully below 10, and any negative wall or cold-area distance.
            if ((room?.Area?.VertexCount ?? 0) < 3
                || userParameters.PipeDistance.MeaningfullyLessThan(10)
                || userParameters.DistanceFromWall.MeaningfullyLessThan(0)
                || userParameters.ColdAreaDistance.MeaningfullyLessThan(0))
                throw new ArgumentException();

            var pipeDistance = userParameters.PipeDistance;
            var thickerPipeDistance = userParameters.ThickerPipeDistance;
            var distanceFromWall = userParameters.DistanceFromWall;
            // Corner passing is allowed for every pattern except Auto.
            var allowCornerPassing = (userParameters.TargetRoutingPattern != RoutingPattern.Auto);
            var coldAreaDistance = userParameters.ColdAreaDistance;

            // Thick piping near external walls needs all four conditions: the user flag, at least
            // one external wall, a positive cold-area distance, and a thicker spacing strictly
            // smaller than the normal spacing.
            bool useThickPipeArea = userParameters.ThickerPipingNearExternalWall &&
                externalWalls != null && externalWalls.Any() && coldAreaDistance > 0 && thickerPipeDistance < pipeDistance;
            double pipeDiffMul = 1;
            // pipeDiffMul is how many thick-pipe cells span one normal pipe step, e.g. 200 / 100 =
            // 2.
            if (thickerPipeDistance < pipeDistance && useThickPipeArea)
            {
                pipeDiffMul = pipeDistance / thickerPipeDistance;
                var intMul = (int)Math.Floor(pipeDiffMul);
                // True only when the ratio is a whole number; then the normal spacing is reset to
                // an exact multiple of the thicker one. A ratio such as 250 / 100 = 2.5 skips this
                // block and keeps 2.5.
                if (Math.Abs(pipeDiffMul - intMul) <= 0)
                {
                    if (intMul <= 1)
                        intMul = 2;

                    pipeDistance = thickerPipeDistance * intMul;
                    pipeDiffMul = intMul;
                }
            }
            // The cell size is the thicker spacing whenever the thick area is used, since that
            // spacing is then the smaller one, e.g. 300 and 150 give 150; otherwise it is the
            // normal spacing.
            var pipeDistanceForBounds = useThickPipeArea ? Math.Min(pipeDistance, thickerPipeDistance) : pipeDistance;

            // Create the grid of occupancy
            var roomDimensions = _roomDimensionDataService.GetRoomDimensions(room, externalWalls,
                distanceFromWall, pipeDistanceForBounds, startPoint, enteringPoint, allowCornerPassing);

            #region Grid Filling
            
            // Mark the grid cells with the corresponding element types
            var outsideCells = _outsideCellService.GetOutsideCells(roomDimensions, pipeDistanceForBounds);

            // External-wall cells are found after outside cells because the outside set is passed
            // in to limit them.
            var externalWallsCells = _externalWallCellService.GetExternalWallCells(roomDimensions, 
                pipeDistanceForBounds, outsideCells, externalWalls);

            // Wall cells are computed last, so the service can take account of cells already
            // classed as outside or external wall.
            var wallCells = _wallCellService.GetWallCells(roomDimensions, pipeDistanceForBounds, 
                outsideCells, externalWallsCells);

            #endregion

            #region Positioning Obstacles

            // The obstacle list is replaced by the positioned one, and only that list is used to
            // mark obstacle cells.
            obstacles = _obstaclePositioningService.PositionObstacles(roomDimensions, pipeDistanceForBounds, 
                outsideCells, externalWallsCells, wallCells, obstacles);

            var obstaclesCells = _obstacleCellService.GetObstacleCells(roomDimensions, pipeDistanceForBounds, 
                outsideCells, externalWallsCells, wallCells, obstacles);

            // Removes obstacle cells from both wall sets in place, so no cell is marked both as an
            // obstacle and as a wall.
            externalWallsCells.ExceptWith(obstaclesCells.Select(o => o.Item1));
            wallCells.ExceptWith(obstaclesCells.Select(o => o.Item1));

            #endregion

            #region NearObjectCells

            // This empty set is replaced straight away; the service also returns new wall and
            // external-wall sets, which replace the current ones.
            var nearObstacleCells = new HashSet<Int2>();

            (nearObstacleCells, wallCells, externalWallsCells) = 
                _nearObstacleCellService.GetNearObstacleCells(roomDimensions,
                outsideCells, externalWallsCells, wallCells, obstaclesCells);

            #endregion

            #region CellArea

            // These initial values are all overwritten by the service result below.
            var cellNeighborsFour = new Dictionary<Int2, List<Int2>>();
            var cellNeighborsEight = new Dictionary<Int2, List<Int2>>();
            var innerCellInfos = new Dictionary<Int2, InnerAreaCell>();
            var skippedCellCount = 0;

            // Grid indices come from the normalized point minus the wall distance, divided by the
            // cell size and floored. For example, X = 520, wall distance 100 and cell size 150
            // give floor(420 / 150) = 2, while X = 50 gives floor(-50 / 150) = -1.
            var start = ((int)Math.Floor((roomDimensions.NormalizedStartPt.X - distanceFromWall) / pipeDistanceForBounds),
                (int)Math.Floor((roomDimensions.NormalizedStartPt.Y - distanceFromWall) / pipeDistanceForBounds));
            var end = ((int)Math.Floor((roomDimensions.NormalizedEnteringPt.X - distanceFromWall) / pipeDistanceForBounds),
                (int)Math.Floor((roomDimensions.NormalizedEnteringPt.Y - distanceFromWall) / pipeDistanceForBounds));

            // The multiplier is truncated when cast, so a ratio of 2.5 reaches the service as 2.
            var (cellAreas, cellNeighborsFourTemp, cellNeighborsEightTemp, 
                wallsClosestCells, innerCellInfosTemp, skippedCellCountTemp) = 
                _cellAreaAndInterConnectionsService
                .CalculateCellAreasAndConnections(room, pipeDistanceForBounds, externalWalls, coldAreaDistance,
                roomDimensions, outsideCells, useThickPipeArea,
                obstaclesCells.Select(c => (c.Item1, c.Item2)).ToList(),
                wallCells, externalWallsCells, (int)pipeDiffMul, userParameters);

            cellNeighborsFour = cellNeighborsFourTemp;
            cellNeighborsEight = cellNeighborsEightTemp;
            innerCellInfos = innerCellInfosTemp;
            skippedCellCount = skippedCellCountTemp;

            #endregion

            #region Update ExternalWall and WallCell

            // With thick piping, zero-area boundary cells are moved onto nearby cells that have
            // area, and the near-obstacle set is rebuilt from the neighbour maps.
            if (useThickPipeArea)
            {
                var updatedNearWallCells = new List<Int2>();
                // A wall cell with positive area is kept. A zero-area cell is looked up in the
                // inner-area entry whose main or other cells contain it: that entry's key is used
                // if it has area, otherwise every eight-way neighbour of the key that has area is
                // used.
                wallCells.ForEach(c =>
                {
                    if (cellAreas[c] == 0)
                    {
                        KeyValuePair<Int2, InnerAreaCell> _pair = innerCellInfos.FirstOrDefault(_cell => _cell.Value.MainCell.Equals(c) || _cell.Value.OtherCells.Contains(c));

                        if (cellAreas[_pair.Key] > 0)
                            updatedNearWallCells.Add(_pair.Key);
                        else if (cellNeighborsEight.ContainsKey(_pair.Key))
                            cellNeighborsEight[_pair.Key].ForEach(n => 
                            { 
                                // The Contains check keeps the list free of duplicate cells; the
                                // HashSet built from it afterwards would drop them anyway.
                                if (!updatedNearWallCells.Contains(n) && cellAreas[n] > 0)
                                    updatedNearWallCells.Add(n);
                            });
                    }
                    else
                        updatedNearWallCells.Add(c);
                });
                wallCells = new HashSet<Int2>(updatedNearWallCells);

                var updatedNearExtWallCells = new List<Int2>();
                // Applies the same remapping as for wall cells to the external-wall cells.
                externalWallsCells.ForEach(c =>
                {
                    if (cellAreas[c] == 0)
                    {
                        KeyValuePair<Int2, InnerAreaCell> _pair = innerCellInfos.FirstOrDefault(_cell => _cell.Value.MainCell.Equals(c) || _cell.Value.OtherCells.Contains(c));

                        if (cellAreas[_pair.Key] > 0)
                            updatedNearExtWallCells.Add(_pair.Key);
                        else if (cellNeighborsEight.ContainsKey(_pair.Key))
                            cellNeighborsEight[_pair.Key].ForEach(n => 
                            { 
                                if (!updatedNearExtWallCells.Contains(n) && cellAreas[n] > 0)
                                    updatedNearExtWallCells.Add(n);
                            });
                    }
                    else
                        updatedNearExtWallCells.Add(c);
                });
                externalWallsCells = new HashSet<Int2>(updatedNearExtWallCells);

                // Replaces the near-obstacle set from the service with the eight-way neighbours of
                // obstacle cells that have area. An obstacle cell with no neighbour entry adds
                // nothing.
                var updatedNearObstaclesCells = new List<Int2>();
                obstaclesCells.ForEach(oc =>
                {
                    var obstacleCell = oc.Item1;

                    if (cellNeighborsEight.ContainsKey(obstacleCell))
                        cellNeighborsEight[obstacleCell].ForEach(n => 
                        {
                            if (!updatedNearObstaclesCells.Contains(n) && cellAreas[n] > 0)
                                updatedNearObstaclesCells.Add(n);
                        });
                });
                nearObstacleCells = new HashSet<Int2>(updatedNearObstaclesCells);
            }

            #endregion

            #region Extended External Walll Area

            // The neighbour maps and intercell indices are passed only in thick-pipe mode;
            // otherwise they are empty. The wall offset is 0 for rooms with exactly four area
            // points and 1 for all others. Each cell set passed in is copied into a new HashSet.
            var roomGrid = new TravelingSalesManGrid2D(
                outerPoints: roomDimensions.RoomArea.Edges.ToList(),
                width: roomDimensions.Width,
                height: roomDimensions.Height,
                obstacles: new HashSet<Int2>(obstaclesCells.Select(oc => oc.Item1)),
                wallCellPoints: new HashSet<Int2>(wallCells),
                startPt: (Int2)start,
                endPt: (Int2)end,
                origin: roomDimensions.ZeroCellCenterNormalized,
                originPt: roomDimensions.ZeroCellCenterPt,
                pipeDistance: pipeDistanceForBounds,
                cellWithAreaPoints: outsideCells,
                externalWallCellPoints: new HashSet<Int2>(externalWallsCells),
                cellAreas: cellAreas,
                intercellIndices: useThickPipeArea ? wallsClosestCells : new HashSet<Int2>(),
                cellNeighborsFour: useThickPipeArea ? cellNeighborsFour : new Dictionary<Int2, List<Int2>>(),
                cellNeighborsEight: useThickPipeArea ? cellNeighborsEight : new Dictionary<Int2, List<Int2>>(),
                nearObjectCells: nearObstacleCells, wallCellsOffset: room.AreaPoints.Length == 4 ? 0 : 1
            );
            // A room without external walls may come with a null list; from here on it is empty.
            externalWalls = externalWalls ?? new List<ExternalWall>();
            HashSet<Int2> externalWallsMainCells = null;

            // With more than one external wall under the Auto or Grid pattern, only the longest
            // wall seeds the extended area. In every other case all external-wall cells are used.
            if (externalWalls.Count > 1 && (userParameters.TargetRoutingPattern == RoutingPattern.Auto || userParameters.TargetRoutingPattern == RoutingPattern.Grid))
            {
                var externalWallBoundIdx = -1;
                // Starting from float.MinValue means the first wall always sets the index. The
                // strict comparison keeps the earliest wall on ties, e.g. lengths 4.5, 3.0 and 4.5
                // select index 0.
                var longestExternalWallDist = (double)float.MinValue;

                for (int _i = 0; _i < externalWalls.Count; _i++)
                {
                    var distWall = externalWalls[_i].InnerLine.StartPoint.DistanceTo(externalWalls[_i].InnerLine.EndPoint);
                    if (distWall > longestExternalWallDist)
                    {
                        longestExternalWallDist = distWall;
                        externalWallBoundIdx = _i;
                    }
                }
                externalWallsMainCells = _externalWallCellService.GetExternalWallCells(roomDimensions, pipeDistanceForBounds, outsideCells,
                    new List<ExternalWall> { externalWalls[externalWallBoundIdx] });
            }
            else
                externalWallsMainCells = new HashSet<Int2>(externalWallsCells.ToList());
            // The extended area cells are stored on the grid before the level values are
            // calculated from the same grid object.
            roomGrid.ExtendedExternalWallAreaCells = _extWallAreaCellCalculator.InferExtendedWallAreaCells(roomGrid, externalWallsMainCells, skippedCellCount);
            roomGrid.ExtendedExternalWallAreaLevelValues = _extendedExternalWallAreaValueCalculator.CalculateLevelValues(
                roomGrid, skippedCellCount, routingControlParams.ExternalWallCellValue);
            // Builds one cell set per external wall, in the same order as externalWalls, so each
            // set lines up with its wall for the corner-cell lookup. With no external walls both
            // lists stay empty.
            var exteraExternalCellsByWalls = new List<HashSet<Int2>>();
            for (int _j = 0; _j < externalWalls.Count; _j++)
                exteraExternalCellsByWalls.Add(_externalWallCellService.GetExternalWallCells(roomDimensions, pipeDistanceForBounds, outsideCells,
                    new List<ExternalWall> { externalWalls[_j] }));
            roomGrid.IntermediateCellsToPass = _externalWallCellService.GetExternalWallCornerCells(externalWalls, exteraExternalCellsByWalls, roomGrid);

            #endregion

            // The entry and start cells are looked up from the caller's original points rather
            // than the normalized ones used for start and end above. Only the entry point itself
            // is also stored on the grid.
            roomGrid.EnteringPointCell = roomGrid.GetCellNearWalls(enteringPoint, WallType.THICK, 2);
            roomGrid.EnteringPoint = enteringPoint;

            roomGrid.StartPointCell = roomGrid.GetCellNearWalls(startPoint, WallType.THICK, 2);
        
            return roomGrid;
        }
    }
}
