/*
 * Builds and costs grid nodes for a space. CreateCell turns per-cell creation arguments into
 * derived geometry, a matching room and a merged obstacle list. It marks cells outside any room as
 * impassable with a fixed high cost, and otherwise sets passability from the room's restrictions
 * before UpdateCell computes the cost. UpdateCell combines a wall-preference factor, the obstacles
 * touching the cell, a height-preference factor and the room's base cost through the injected cost
 * summer. The room finder is built on the first CreateCell call and kept for the service's
 * lifetime.
 */
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.Factories;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Parameters;
using SyveRia.Services.Checkers.Obstacle;
using MathNet.Spatial.Euclidean;
using System.Collections.Generic;
using System.Linq;

namespace SyveRia.Services
{
    public class GridCellMakerService : IGridCellMakerService
    {
        private readonly IObstacleCheckerFactory _obstacleCheckerFactory;
        private readonly IWallFactorCalculator _wallFactorCalculator;
        private readonly IPreferredHeightsFactorCalculator _preferredHeightsFactorCalculator;
        private readonly ICostSummer _costSummer;
        private readonly IRoomFinderFactory _roomFinderFactory;
        /// <summary>
        /// Created lazily from the rooms of the first CreateCell call; later calls reuse it
        /// whatever Space they pass.
        /// </summary>
        private IRoomFinder _roomFinder;

        public GridCellMakerService(
            IObstacleCheckerFactory obstacleCheckerFactory,
            IWallFactorCalculator wallFactorCalculator,
            IPreferredHeightsFactorCalculator preferredHeightsFactorCalculator,
            ICostSummer costSummer,
            IRoomFinderFactory roomFinderFactory)
        {
            _obstacleCheckerFactory = obstacleCheckerFactory;
            _wallFactorCalculator = wallFactorCalculator;
            _preferredHeightsFactorCalculator = preferredHeightsFactorCalculator;
            _costSummer = costSummer;
            _roomFinderFactory = roomFinderFactory;
        }

        public SpaceGridNode CreateCell(CreateCellArgs createCellArgs)
        {
            if (_roomFinder == null)
            {
                _roomFinder = _roomFinderFactory.Create(createCellArgs.Space.Rooms);
            }

            GridIndex index = new GridIndex(createCellArgs.X, createCellArgs.Y, createCellArgs.Z);
            SpaceGridNode gridNode = new SpaceGridNode()
            {
                Position = index,
                FixedCost = true //disables calculation of cost using current tiles obstacle presence
            };
            UpdateCellArgs ucArgs = FromCreateArgs(createCellArgs, _roomFinder);
            AutoRouterRoom room = ucArgs.MatchingRoom;
            // No room contains the cell center and none was passed in, so the cell is closed with
            // a cost of 1000000. UpdateCell is skipped here because it reads the room's cost.
            if (room == null)
            {
                gridNode.IsPassable = false;
                gridNode.RoomType = "Outside";
                gridNode.Cost = 1000000;
            } else
            {
                // A room cell is passable unless its room type is restricted or the room is
                // restricted for this route type.
                gridNode.IsPassable = !room.IsRestrictedRoomType() && !room.IsRestrictedRouteType(createCellArgs.RouteType);
                gridNode.RoomType = room.Type;
                gridNode.RoomId = room.Id;

                UpdateCell(gridNode, ucArgs, true);
            }

            return gridNode;
        }

        /// <summary>
        /// Requires ucArgs.MatchingRoom to be non-null, since its Cost feeds the sum. With
        /// updateCosts false, the node is left untouched.
        /// </summary>
        public void UpdateCell(SpaceGridNode node, UpdateCellArgs ucArgs, bool updateCosts)
        {
            if (!updateCosts)
            {
                return;
            }

            // A fresh checker is made on every call from the type given in the arguments.
            IObstacleChecker pointOnlyObstacleChecker = _obstacleCheckerFactory.CreateChecker(ucArgs.ObstacleCheckerType);
            List<Obstacle> matchingObstacles = null;
            // Stays 1.0 unless PreferWalls is set.
            double preferWallsCostOffset = 1.0; //cost includes average, not straight up value, multiply to compensate

            if (ucArgs.PreferWalls)
            {
                // Only the combined point-and-polygon checker lets the wall factor come from
                // nearby obstacles, and that path also returns the matched obstacles through the
                // out parameter.
                ObstacleCombinedPointAndPolygonChecker combinedChecker = pointOnlyObstacleChecker as ObstacleCombinedPointAndPolygonChecker;
                if (combinedChecker != null)
                {
                    preferWallsCostOffset = _wallFactorCalculator.CalculateObstacleFactor(
                        ucArgs.Grid,
                        node.Position, 
                        ucArgs.CellLoZ,
                        ucArgs.CellHiZ,
                        ucArgs.DistanceToWall,
                        ucArgs.PreferWalls,
                        ucArgs.PreferWallsFactor,
                        ucArgs.WallAreaDepth,
                        ucArgs.SmallestNearWallCostMultiplier, 
                        ucArgs.WallChecker,
                        combinedChecker, 
                        ucArgs.Obstacles,
                        out matchingObstacles); //obstacle calcs run in order to avoid double work
                } else //not a combined checker
                {
                    // Other checkers measure wall proximity against the matching room instead,
                    // using the 2D cell center.
                    preferWallsCostOffset = _wallFactorCalculator.CalculateRoomFactor(
                        ucArgs.MatchingRoom,
                        ucArgs.NodeCenterAbs2D,
                        ucArgs.PreferWalls, 
                        ucArgs.PreferWallsFactor,
                        ucArgs.WallAreaDepth, 
                        ucArgs.SmallestNearWallCostMultiplier,
                        ucArgs.WallChecker);                    
                }
            }

            //obstacle calcs were done for wall cost or not (not a combined checker)
            if (matchingObstacles == null) //obstacles weren't checked (combined wall checker isn't running)
            {
                // Reached when walls aren't preferred, when the checker isn't combined, or when
                // the combined call left the list null. Matching uses the cell polygon, its center
                // and its Z band.
                matchingObstacles = pointOnlyObstacleChecker.GetMatchingObstacles(
                    nodePolygon2D: ucArgs.NodePolygon2D,
                    nodeCenterPoint2D: ucArgs.NodeCenterAbs2D,
                    minimumZ: ucArgs.CellLoZ,
                    maximumZ: ucArgs.CellHiZ,
                    checkObstacles: ucArgs.Obstacles);
            }

            // Height preference is scored from the cell's Z band.
            double heightFactor = _preferredHeightsFactorCalculator.CalculateHeightsFactor(ucArgs.CellLoZ, ucArgs.CellHiZ, ucArgs.HeightFactors);

            node.Cost = _costSummer.SumCost(ucArgs.MatchingRoom.Cost, matchingObstacles, ucArgs.ObstacleCostFactor, preferWallsCostOffset, heightFactor);
        }

        /// <summary>
        /// Derives everything UpdateCell needs from the creation arguments, using the room finder
        /// only when no room was given.
        /// </summary>
        private static UpdateCellArgs FromCreateArgs(CreateCellArgs createCellArgs, IRoomFinder roomFinder)
        {
            GridIndex index = new GridIndex(
                           createCellArgs.X,
                           createCellArgs.Y,
                           createCellArgs.Z);

            Point3<double> nodePos3D = createCellArgs.Grid.GetNodeAbsolutePos(
                index);
            Point2D nodeCenter2D = new Point2D(
                                        nodePos3D.X,
                                        nodePos3D.Y);
            Polygon2D nodePolygon2D = createCellArgs.Grid.GetNodePolygon2D(nodeCenter2D);

            // The cell spans half a grid length above and below its center: a center Z of 3.0 with
            // GridLength 1.0 gives 2.5 to 3.5.
            double cellLowZ = nodePos3D.Z - createCellArgs.Grid.GridLength / 2.0;
            double cellHighZ = nodePos3D.Z + createCellArgs.Grid.GridLength / 2.0;

            // An explicitly supplied room wins over a lookup by the cell center.
            AutoRouterRoom matchingRoom = createCellArgs.Room ??
                                            roomFinder.FindRoomInPt(nodeCenter2D);

            // A new merged list is built only when extra obstacles exist; otherwise AllObstacles
            // is passed on as the same list object.
            List<Obstacle> allObstacles = (createCellArgs.AdditionalObstacles?.Any() ?? false)
                                              ? createCellArgs.AllObstacles.Concat(createCellArgs.AdditionalObstacles).ToList()
                                              : createCellArgs.AllObstacles;

            return new UpdateCellArgs(
                createCellArgs.PreferWalls,
                createCellArgs.PreferWallsFactor,
                createCellArgs.WallAreaDepth,
                createCellArgs.ObstacleCheckerType,
                createCellArgs.Grid,
                cellLowZ,
                cellHighZ,
                createCellArgs.DistanceToWall,
                createCellArgs.SmallestNearWallCostMultiplier,
                allObstacles,
                matchingRoom,
                createCellArgs.ObstacleCostFactor,
                nodeCenter2D,
                nodePolygon2D,
                createCellArgs.HeightFactors,
                createCellArgs.WallChecker);
            
        }
    }
}
