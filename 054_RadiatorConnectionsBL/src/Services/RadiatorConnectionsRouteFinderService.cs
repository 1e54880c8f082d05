/*
 * Routes heating pipes for a set of radiators in three stages: main supply and return routes, then
 * branch routes, then optional connections from each radiator to the main pipes. FindRoutes copies
 * the request options into main-route parameters and asks the main finder for its results. It then
 * works through each main-route result in turn. For each one it calls the branch finder and, when
 * enabled, the radiator finder. Each result becomes one entry in the returned results list.
 */
using System.Diagnostics;
using System.Linq;
using SyveRia.Extensions;
using RadiatorConnections.BL.Interfaces;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Internal.Parameters;
using RadiatorConnections.BL.Models.Internal.Results;
using RadiatorConnections.BL.Models.Parameters;
using RadiatorConnections.BL.Models.Results;
using MathNet.Spatial.Euclidean;

namespace RadiatorConnections.BL.Services
{
    public class RadiatorConnectionsRouteFinderService : IRadiatorConnectionsRouteFinderService
    {
        private readonly IMainRadiatorRouteFinderService _mainRadiatorRouteFinderService;
        private readonly IRadiatorToMainPipeRouteFinderService _radiatorToMainPipeRouteFinderService;
        private readonly IBranchRadiatorRouteFinderService _branchRadiatorRouteFinderService;

        public RadiatorConnectionsRouteFinderService(
            IMainRadiatorRouteFinderService mainRadiatorRouteFinderService,
            IRadiatorToMainPipeRouteFinderService radiatorToMainPipeRouteFinderService,
            IBranchRadiatorRouteFinderService branchRadiatorRouteFinderService)
        {
            _mainRadiatorRouteFinderService = mainRadiatorRouteFinderService;
            _radiatorToMainPipeRouteFinderService = radiatorToMainPipeRouteFinderService;
            _branchRadiatorRouteFinderService = branchRadiatorRouteFinderService;
        }

        public RadiatorConnectionsRouteResults FindRoutes(RadiatorConnectionsRouteParameters parameters)
        {
            var totalTimer = Stopwatch.StartNew();
            var routeTimer = Stopwatch.StartNew();

            // The same grid length goes to the main and branch finders, while the radiator finder
            // gets it both halved and whole.
            var gridLength = parameters.Options.GridLength;

            // Guide lines are flattened onto the start point's height, so a line from (0,0,300) to
            // (1000,0,500) with start Z 100 becomes (0,0,100) to (1000,0,100). When no guide lines
            // are given, an empty list is passed instead of null.
            var mainRouteParameters = new MainRadiatorRouteFinderParameters
            {
                Space = parameters.Space,
                Radiators = parameters.Radiators.ToList(),
                MainRouteZMm = parameters.Options.StartPoint.Z,
                StartPoint = parameters.Options.StartPoint,
                GuideLines = parameters.Options.GuideLines?.Select(line =>
                    new Line3D(
                        new Point3D(line.StartPoint.X, line.StartPoint.Y, parameters.Options.StartPoint.Z),
                        new Point3D(line.EndPoint.X, line.EndPoint.Y, parameters.Options.StartPoint.Z)))
                    .ToList() ?? new System.Collections.Generic.List<Line3D>(),
                AddGuideLinesUnderRadiators = parameters.Options.AddGuideLinesUnderRadiators,
                GridLength = gridLength,
                RougherGridLength = parameters.Options.RougherGridLength,
                BendFactor = parameters.Options.BendFactor,
                SameDirectionSystems = parameters.Options.SameDirectionSystems,
                ObstacleCostFactor = parameters.Options.ObstacleCostFactor,
                InvertSystems = parameters.Options.InvertSystems,
                DistanceBetweenPipes = parameters.Options.DistanceBetweenSupplyAndReturnPipesMm,
                PreferWalls = parameters.Options.PreferWalls,
                PreferWallsFactor = parameters.Options.PreferWallsFactor,
                BiasedHeuristic = parameters.Options.BiasedRouteFinding,
                RoomTypeOrderWeights = parameters.Options.RoomTypeOrderWeights,
                FixedRadiatorOrdering = parameters.Options.FixedRadiatorOrdering,
            };

            // Each entry in the returned Results is handled separately below and yields its own
            // result entry.
            var mainResults = _mainRadiatorRouteFinderService.FindMainRoutes(mainRouteParameters);

            var results = new RadiatorConnectionsRouteResults();

            mainResults.Results.ForEach(mainRouteResult =>
            {
                routeTimer.Restart();
                // Branch routes are computed against this result's own supply and return routes,
                // converted to Point3 lists. Each call gets a new list of the radiators.
                var branchRoutes = _branchRadiatorRouteFinderService.FindBranchRoutes(parameters.Space, parameters.Options,
                    parameters.Radiators.ToList(), mainRouteResult?.MainSupplyRoute.ToPoint3List(),
                    mainRouteResult?.MainReturnRoute.ToPoint3List(), gridLength);

                // The result is built before radiator routing because the radiator finder takes it
                // as input and reads the main and branch routes already stored in it.
                var radiatorRouteResults =
                    new RadiatorConnectionsRouteResult
                    {
                        MainRoute = new SingleRadiatorConnectionRouteResult
                        {
                            SupplyRoute = mainRouteResult.MainSupplyRoute.ToPoint3DList(),
                            ReturnRoute = mainRouteResult.MainReturnRoute.ToPoint3DList()
                        },
                        MainRouteOrder = new SingleRadiatorConnectionRouteResult
                        {
                            SupplyRoute = mainRouteResult?.MainSupplyOrder,
                            ReturnRoute = new System.Collections.Generic.List<Point3D>()
                        },
                        BranchRoutes = branchRoutes,
                    };

                routeTimer.Restart();
                var radiatorRoutes = new System.Collections.Generic.List<SingleRadiatorConnectionRouteResult>();
                // When RouteRadiatorConnections is false, the empty list created above is stored,
                // so RadiatorRoutes is empty rather than null.
                if (parameters.Options.RouteRadiatorConnections)
                {
                    // The half grid length and the full one are passed separately, so a grid
                    // length of 100 gives arguments of 50 and 100.
                    radiatorRoutes = _radiatorToMainPipeRouteFinderService.FindRadiatorRoutes(parameters.Space,
                        parameters.Radiators.ToList(), radiatorRouteResults, gridLength / 2,
                        gridLength, parameters.Options.BendFactor, parameters.Options.StartPoint.Z);
                }

                radiatorRouteResults.RadiatorRoutes = radiatorRoutes;

                results.Results.Add(radiatorRouteResults);
            });

            // The reported time runs from the start of the method, so it covers the main route
            // search and every result's branch and radiator routing.
            results.RoutingTimeMs = totalTimer.ElapsedMilliseconds;

            return results;
        }
    }
}
