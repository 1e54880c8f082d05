/*
 * Finds a right-angled pipe route from the room entry point to the heating pattern's start point.
 * It wraps the room grid in a router space padded by one cell on every side. It snaps both points
 * to router cell midpoints, builds a modifiable grid provider and asks the auto-router for the
 * shortest path. It returns that path as 2D points.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Services
{
    public class RoomEnterPointToPatternStartPointRouter : IRoomEnterPointToPatternStartPointRouter
    {
        private readonly IMcAutoRouter _mcAutoRouter;
        private readonly IRoomShrinker _roomShrinker;
        private readonly IGridBuilder _gridBuilder;

        public RoomEnterPointToPatternStartPointRouter(IMcAutoRouter mcAutoRouter, IRoomShrinker roomShrinker, IGridBuilder gridBuilder)
        {
            _mcAutoRouter = mcAutoRouter;
            _roomShrinker = roomShrinker;
            _gridBuilder = gridBuilder;
        }

        public List<Point2D> FindSupplyRoute(BranchAndBoundRouteParameters parameters, Point2D roomEnterPoint)
        {
            // Width + 2 cells adds one padding cell on each side. For example, a 10×8 grid at pipe
            // distance 150 gives 1800×1500 with depth 150. The left-bottom corner moves back from
            // the zero cell center by 1.5 cell sizes, which is half a cell to its edge plus the
            // padding cell. It is then shifted by the wall distance, and z is centered at minus
            // half a pipe distance.
            var autoRouterSpace = new AutoRouterSpace
            {
                GridLength = parameters.PipeDistance,
                Size = new Point3<double>((parameters.Grid.Width + 2) * parameters.PipeDistance, (parameters.Grid.Height + 2) * parameters.PipeDistance, parameters.PipeDistance),
                LeftBottomPoint = new Point3<double>(
                        parameters.Grid.AbsoluteZeroCellCenter.X - parameters.Grid.CellSize * 1.5 + parameters.DistanceFromWall,
                        parameters.Grid.AbsoluteZeroCellCenter.Y - parameters.Grid.CellSize * 1.5 + parameters.DistanceFromWall, 
                        -parameters.PipeDistance / 2),
                Rooms = new AutoRouterRoom[] { parameters.Room },
                Obstacles = parameters.Obstacles
            };

            var mcConv = _mcAutoRouter.GetPointConverter(autoRouterSpace, RoutingType.Manhattan);
            // Both endpoints are snapped to cell midpoints so that they match nodes of the router
            // grid.
            var startMcCellMidPoint = mcConv.ConvertToEquivalentCellMidPoint3(new Point3<double>(roomEnterPoint.X, roomEnterPoint.Y, 0));
            var endMcCellMidPoint = mcConv.ConvertToEquivalentCellMidPoint3(new Point3<double>(parameters.StartPoint.X, parameters.StartPoint.Y, 0));

            // The route uses right angles only and prefers running within two pipe distances of
            // walls. The route is simplified before it is returned.
            var mcParams = new McRoutingOptions
            {
                PipeSize = 25,
                PreferWalls = true,
                Type = RoutingType.Manhattan,
                Angles = AllowedAngles.Right,
                WallAreaDepth = parameters.PipeDistance * 2,
                MinPercentageNearWall = 1,
                SimplifyRoute = true,
            };
            var providers = SpaceRoutingGridProviderFactory.CreateModifiableGridProvider(autoRouterSpace, startMcCellMidPoint, new GenericRoutingTarget(RoutingTargetType.Point, new ProxyPoint(endMcCellMidPoint)), mcParams, _gridBuilder);
            var shrinkedMcRouteResult = _mcAutoRouter.GetShortestPath(providers, autoRouterSpace.Rooms, mcParams);
            // A null result and a result without a route both throw, so callers never receive a
            // partial path.
            if (shrinkedMcRouteResult?.RouteFound != true)
            {
                throw new InvalidOperationException("No route found from room enter to pattern start point");
            }

            // The z coordinate is dropped because the path lies in one plane.
            return shrinkedMcRouteResult.Path.Select(p => new Point2D(p.X, p.Y)).ToList();
        }

    }
}
