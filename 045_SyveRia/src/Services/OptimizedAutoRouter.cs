/*
 * Finds a shortest route in two stages to cut search cost. GetShortestPath checks the coarser grid
 * length. If that length equals the space's own grid length, it runs a single modifiable-grid
 * search. Otherwise it routes on a copy with the coarser grid and hands the found path to
 * ShortestPathByExistingRoute. That method gathers the rooms the path and target lie in and builds
 * a 2D routing area around them, the start and the target. It bounds heights by the path's Z range
 * and searches again at the original grid length inside that area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.Factories;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using ClipperLib;
using MathNet.Spatial.Euclidean;

namespace SyveRia.Services
{
    public class OptimizedAutoRouter : IOptimizedAutoRouter
    {
        private IMcAutoRouter _MCAutoRouter;
        private readonly IRoomFinderFactory _roomFinderFactory;
        private IGridBuilder _gridBuilder;

        public OptimizedAutoRouter(IMcAutoRouter mcAutoRouter, IRoomFinderFactory roomFinderFactory,
            IGridBuilder gridBuilder)
        {
            _MCAutoRouter = mcAutoRouter;
            _roomFinderFactory = roomFinderFactory;
            _gridBuilder = gridBuilder;
        }

        /// <summary>
        /// Creates a routing grid as modifiable
        /// first with a rougher length, to speed up calculations,
        /// and once the path with rougher length is found,
        /// uses <see cref="ShortestPathByExistingRoute"/> to find a more refined route
        /// </summary>
        /// <param name="space"></param>
        /// <param name="start"></param>
        /// <param name="target"></param>
        /// <param name="options"></param>
        /// <param name="rougherGridLength"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public ShortestRouteResult GetShortestPath(AutoRouterSpace space, Point3<double> start,
            IRoutingTarget target, McRoutingOptions options, double rougherGridLength, double offset)
        {
            // Rejects a coarse length clearly below space.GridLength, or below 1; e.g. with
            // GridLength 10, a value of 5 or 0.5 throws, while 10 or 50 passes.
            if (rougherGridLength < space.GridLength && !Precision.AlmostEqual(rougherGridLength, space.GridLength) ||
                rougherGridLength < 1)
            {
                throw new ArgumentOutOfRangeException("Rougher gridLength should be greater or " +
                                                      "equal than actual grid length");
            }

            // Equal lengths, e.g. 10 and 10, make a coarse pass pointless, so one search on the
            // full space is returned directly.
            if (Precision.AlmostEqual(rougherGridLength, space.GridLength))
            {
                return _MCAutoRouter.GetShortestPath(
                    SpaceRoutingGridProviderFactory.CreateModifiableGridProvider(space, start, target, options,
                        _gridBuilder), space.Rooms, options);
            }

            // The coarse grid length is set on a clone, so the refinement below still receives
            // space with its original GridLength.
            var rougherSpace = space.DeepClone();
            rougherSpace.GridLength = rougherGridLength;

            var routeResult = _MCAutoRouter.GetShortestPath(
                SpaceRoutingGridProviderFactory.CreateModifiableGridProvider(rougherSpace, start,
                    target, options, _gridBuilder), rougherSpace.Rooms, options);

            // No route or an empty path leaves nothing to narrow the search by, so the coarse
            // result is returned unchanged.
            if (!routeResult.RouteFound || (routeResult.Path?.Count() ?? 0) <= 0)
            {
                return routeResult;
            }

            return ShortestPathByExistingRoute(space, start, target, options,
                rougherGridLength, offset, routeResult.Path, useBoundingBoxOfRougherRoute: true);
        }

        /// <summary>
        /// Because the search area for a route is limited to the rooms containing the existing path,
        /// shortestPath calculations get much faster. Useful especially in the followpath scenario
        /// </summary>
        /// <param name="space"></param>
        /// <param name="start"></param>
        /// <param name="target"></param>
        /// <param name="options"></param>
        /// <param name="rougherGridLength"></param>
        /// <param name="offset"></param>
        /// <param name="existingPath"></param>
        /// <param name="useBoundingBoxOfRougherRoute"></param>
        /// <returns></returns>
        public ShortestRouteResult ShortestPathByExistingRoute(AutoRouterSpace space, Point3<double> start,
            IRoutingTarget target, McRoutingOptions options, double rougherGridLength, double offset,
            IEnumerable<Point3<double>> existingPath, bool useBoundingBoxOfRougherRoute = false)
        {
            // A caller-supplied path gets a convex-hull area; the coarse-route call from
            // GetShortestPath asks for a bounding box instead.
            IRoutingAreaService routingAreaService =
                !useBoundingBoxOfRougherRoute ? new ConvexHullRoutingAreaService() : new BoundingBoxRoutingAreaService();

            var roomFinder = _roomFinderFactory.Create(space.Rooms);

            var pts = existingPath.ToList();

            // Keyed by room Id so a room crossed by many path points is added once; the target's
            // room goes in first.
            var rooms = new Dictionary<string, AutoRouterRoom>(10);
            var targetRoom = roomFinder.FindRoomInPt(target.LocationPoint.Point2D);
            if (targetRoom != null)
            {
                rooms.Add(targetRoom.Id, targetRoom);
            }

            pts.ForEach(pt =>
            {
                var room = roomFinder.FindRoomInPt(pt.ToPoint3D().ToPoint2D());
                if (room != null && !rooms.ContainsKey(room.Id))
                {
                    rooms.Add(room.Id, room);
                }
            });

            // Adding start and target to the room outlines keeps both inside the routing area even
            // when no found room contains them.
            var areaPts = rooms.Values.SelectMany(room => room.AreaPoints).Select(pt => pt.ToPoint2D()).ToList();
            areaPts.Add(start.ToPoint3D().ToPoint2D());
            areaPts.Add(target.LocationPoint.Point2D);

            var routeArea = routingAreaService.GetRoutingAreaByPoints(areaPts, space.GridLength, offset);

            // Heights reach one grid length plus offset beyond the path's Z range, e.g. Z 100..300
            // with GridLength 10 and offset 5 gives 85..315; an empty existingPath makes Min throw
            // InvalidOperationException.
            var minHeight = pts.Select(p => p.Z).Min() - (space.GridLength + offset);
            var maxHeight = pts.Select(p => p.Z).Max() + (space.GridLength + offset);

            // Search area and height limits are set on a clone, leaving space as passed in.
            var narrowedSpace = space.DeepClone();
            narrowedSpace.SearchArea = new Polygon2D(routeArea);
            narrowedSpace.MinHeight = minHeight;
            narrowedSpace.MaxHeight = maxHeight;

            return _MCAutoRouter.GetShortestPath(
                SpaceRoutingGridProviderFactory.CreateModifiableGridProvider(narrowedSpace, start, target, options,
                    _gridBuilder), narrowedSpace.Rooms, options);
        }
    }
}
