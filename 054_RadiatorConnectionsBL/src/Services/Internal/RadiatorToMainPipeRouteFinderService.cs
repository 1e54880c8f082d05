/*
 * Routes a supply pipe and a return pipe from each radiator to the main pipe run. For each
 * radiator it builds its own routing space and takes route options from the radiator's room. The
 * main supply and return runs give the targets, or a radiator-specific branch does in outside-only
 * rooms. CreateRadiatorRoutingResult pushes the start out from the connection, snaps it onto the
 * nearest point of the chosen run and asks the auto-router for a path. The supply is routed first
 * and then turned into obstacles so that the return avoids it, and routes found for both are
 * simplified into point lists.
 */
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.Factories;
using SyveRia.Interfaces.Piping;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Services;
using static SyveRia.Services.SpaceRoutingGridProviderFactory;
using MathNet.Spatial.Euclidean;
using MoreLinq;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Internal.Results;
using RadiatorConnections.BL.Models.Results;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RadiatorConnections.BL.Services.Internal
{
    public class RadiatorToMainPipeRouteFinderService : IRadiatorToMainPipeRouteFinderService
    {
        private readonly IMcAutoRouter _autoRouter;
        private IGridBuilder _gridBuilder;
        private readonly IRouteOptionsProviderService _routeOptionsProviderService;
        private readonly IRadiatorConnectionsSpaceMaker _spaceMaker;
        private readonly IRoomFinderFactory _roomFinderFactory;
        private readonly IPipeToObstacleMakerService _pipeToObstacleMakerService;
        private readonly IPipeworkRouteSimplifier _pipeworkRouteSimplifier;

        public RadiatorToMainPipeRouteFinderService(IMcAutoRouter autoRouter, IGridBuilder gridBuilder, 
            IRouteOptionsProviderService routeOptionsProviderService,
            IRadiatorConnectionsSpaceMaker spaceMaker, IPipeToObstacleMakerService pipeToObstacleMakerService, 
            IPipeworkRouteSimplifier pipeworkRouteSimplifier, IRoomFinderFactory roomFinderFactory)
        {
            _autoRouter = autoRouter;
            _gridBuilder = gridBuilder;
            _routeOptionsProviderService = routeOptionsProviderService;
            _spaceMaker = spaceMaker;
            _roomFinderFactory = roomFinderFactory;
            _pipeworkRouteSimplifier = pipeworkRouteSimplifier;
            _pipeToObstacleMakerService = pipeToObstacleMakerService;
        }

        /// <summary>
        /// Returns results in input order, but only for radiators whose supply and return routes
        /// were both found, so the list can be shorter than radiators.
        /// </summary>
        public List<SingleRadiatorConnectionRouteResult> FindRadiatorRoutes(AutoRouterSpace space, 
            List<Radiator> radiators, RadiatorConnectionsRouteResult routes, int gridLength, 
            int rougherGridLength, double bendFactor, double mainRouteZ)
        {
            IRoomFinder roomFinder = _roomFinderFactory.Create(space.Rooms);

            var radiatorResults = radiators.Select((radiator) =>
            {
                var radSpace = _spaceMaker.CreateRadiatorsRoutingSpace(space, radiator, gridLength, mainRouteZ);

                var currentRoom = roomFinder.FindRoomInPt(radiator.CenterPosition.ToPoint2D());
                var radiatorRouteOptions = _routeOptionsProviderService.RadiatorRouteOptions(bendFactor);
                // The same options object feeds both routing calls below; each call deep-clones it
                // before setting its own start direction and offset.
                radiatorRouteOptions.CurrentRoom = currentRoom;
                var superRoute = routes.MainRoute.SupplyRoute;
                var returnRoute = routes.MainRoute.ReturnRoute;
                // Branch routes are used only when both supply and return branches have at least two points;
                // otherwise the main supply and return runs stay in use.
                if (currentRoom.RouteTypeConstrain == RouteType.OutsideOnly)
                {
                    // Branch routes are matched on the radiator id as a string, ignoring case;
                    // with no match FirstOrDefault gives null and the null-conditional checks keep
                    // the main runs.
                    var branchRoute = routes.BranchRoutes.FirstOrDefault((br) => string.Equals(br.RadiatorReference, radiator.Id.ToString(), StringComparison.OrdinalIgnoreCase));

                    if (branchRoute?.SupplyRoute.Skip(1).Any() == true && branchRoute?.ReturnRoute.Skip(1).Any() == true)
                    {
                        superRoute = branchRoute.SupplyRoute;
                        returnRoute = branchRoute.ReturnRoute;
                    }
                }

                // The supply stub starts two grid cells out from the radiator and the return stub
                // one; with a grid length of 50 that is 100 and 50, which keeps the two starting
                // legs apart.
                var suppliesShortestPathResult = CreateRadiatorRoutingResult(superRoute, radSpace.GridLength * 2,
                    radiatorRouteOptions, radiator.SupplyConnection, radSpace);
                // A found supply path is turned into pipe-sized obstacles and added to the outer
                // space's obstacles, replacing radSpace's list, so the return route that follows
                // is steered around the supply pipe; the supply-then-return order matters.
                if (suppliesShortestPathResult?.Path?.Any() == true)
                    radSpace.Obstacles = space.Obstacles.Concat(_pipeToObstacleMakerService.GetRouteAsObstacles(
                            suppliesShortestPathResult.Path,
                            0, radiatorRouteOptions.PipeSize, 0, 100, new List<Int2>()))
                        .ToList();

                var returnShortestPathResult = CreateRadiatorRoutingResult(returnRoute, radSpace.GridLength,
                    radiatorRouteOptions, radiator.ReturnConnection, radSpace);

                return (radiator.Id, suppliesShortestPathResult, returnShortestPathResult);
            }).Where((tuple) => tuple.suppliesShortestPathResult.RouteFound && tuple.returnShortestPathResult.RouteFound).Select((tuple) =>
            {
                // Path parts are simplified before being converted to points, and the radiator id
                // is stored as a string, the same form used to look up branch routes.
                var simplifiedSupplies = _pipeworkRouteSimplifier.SimplifyRoute(tuple.suppliesShortestPathResult.PathParts.ToList());
                var simplifiedReturns = _pipeworkRouteSimplifier.SimplifyRoute(tuple.returnShortestPathResult.PathParts.ToList());

                var finalResult = new SingleRadiatorConnectionRouteResult()
                {
                    RadiatorReference = tuple.Id.ToString(),
                    SupplyRoute = simplifiedSupplies.ToPoint3DList(),
                    ReturnRoute = simplifiedReturns.ToPoint3DList()
                };

                return finalResult;
            }).ToList();

            return radiatorResults;
        }


        /// <summary>
        /// Routes one radiator connection to the nearest point on mainRoute; the options are cloned
        /// because the supply and return calls share one options object but need different starting
        /// values.
        /// </summary>
        private ShortestRouteResult CreateRadiatorRoutingResult(List<Point3D> mainRoute, double offset, McRoutingOptions options, TerminalConnection connection, AutoRouterSpace routingSpace)
        {
            var clonedOptions = options.DeepClone();
            // The direction is snapped to its dominant horizontal axis as a unit sign, keeping Z:
            // (0.3, -0.8, 0) becomes (0, -1, 0), and when |X| equals |Y| the Y axis wins.
            var offsetDir = Math.Abs(connection.Direction.X) > Math.Abs(connection.Direction.Y) ?
                new Vector3D(Math.Sign(connection.Direction.X), 0, connection.Direction.Z) :
                new Vector3D(0, Math.Sign(connection.Direction.Y), connection.Direction.Z);
            clonedOptions.StartingDirection = offsetDir;
            clonedOptions.StartingOffset = offset;

            var offsettedConPos = connection.Position.Move(offsetDir.ScaleBy(offset));

            // Consecutive main route points form segments; the closest point on each segment to
            // the offset point is taken and the nearest of those wins. mainRoute needs at least
            // two points, otherwise First throws.
            var offsettedMainRouteTarget = mainRoute.Pairwise((pt1, pt2) => new LineSegment3D(pt1, pt2)).Select((mSeg) => mSeg.ClosestPointTo(offsettedConPos))
                .OrderBy((np) => offsettedConPos.DistanceTo(np)).First();

            var mainRouteTarget = new GenericRoutingTarget(RoutingTargetType.Spot,
                new ProxyPoint(offsettedMainRouteTarget), connection.Direction.ToVector3D());

            // The grid starts at the connection position itself; the offset reaches the router
            // only through the cloned options' StartingOffset.
            var gridProv = SpaceRoutingGridProviderFactory.CreateModifiableGridProvider(routingSpace,
                connection.Position.ToPoint3(), mainRouteTarget, clonedOptions, _gridBuilder);

            return _autoRouter.GetShortestPath(gridProv, routingSpace.Rooms, clonedOptions);
        }

        private Task<ShortestRouteResult> CreateRadiatorRoutingResultAsync(List<Point3D> mainRoute,
            double offset,
            McRoutingOptions options, TerminalConnection connection, AutoRouterSpace routingSpace)
        {
            // Runs the synchronous routing as a thread-pool task through Task.Factory.StartNew.
            return Task.Factory.StartNew(() =>
            {
                return CreateRadiatorRoutingResult(mainRoute, offset, options, connection, routingSpace);
            });
        }

    }
}
