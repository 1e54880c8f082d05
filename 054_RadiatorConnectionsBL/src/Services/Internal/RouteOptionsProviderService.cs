/*
 * Builds McRoutingOptions for main pipe routes and for radiator connection routes. The three
 * MainRouteOptions overloads differ only in where they take their settings and guide lines from:
 * the first two can add guide lines under the radiators. All three pass through
 * MainRouteOptionsInternal, which fixes the shared routing settings and turns guide lines into
 * paths to follow. RadiatorRouteOptions stands apart and sets up a short straight route that
 * starts upward.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Services.Factories;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Internal;
using RadiatorConnections.BL.Models.Internal.Parameters;
using RadiatorConnections.BL.Models.Internal.Results;
using RadiatorConnections.BL.Models.Parameters;
using System.Collections.Generic;
using System.Linq;

namespace RadiatorConnections.BL.Services.Internal
{
    public class RouteOptionsProviderService : IRouteOptionsProviderService
    {
        private readonly IRadiatorGuideLineMakerService _radiatorGuideLineMakerService;
        private readonly IAbsolutePointToAbsoluteCellMidPointConverterFactory _pointConverterFactory;

        public RouteOptionsProviderService(IRadiatorGuideLineMakerService radiatorGuideLineMakerService,
            IAbsolutePointToAbsoluteCellMidPointConverterFactory pointConverterFactory)
        {
            _radiatorGuideLineMakerService = radiatorGuideLineMakerService;
            _pointConverterFactory = pointConverterFactory;
        }

        /// <summary>
        /// Besides the shared settings, this overload also applies the biased heuristic flag and
        /// uses the distance between pipes as the routing margin.
        /// </summary>
        public McRoutingOptions MainRouteOptions(MainRadiatorRouteFinderParameters parameters, AutoRouterSpace space, int followDist)
        {
            // The converter is built for the given space and passed to the guide-line maker for
            // the lines under the radiators.
            var pointConverter = _pointConverterFactory.GetPointConverter(space, RoutingType.McRoutingOptions);
            var guideLines = parameters.AddGuideLinesUnderRadiators
                ? _radiatorGuideLineMakerService.CreateGuideLinesUnderRadiator(parameters.Radiators, parameters.MainRouteZMm, pointConverter)
                : new List<Line3D>();

            // User guide lines come first, followed by any lines under the radiators.
            var allGuideLines = parameters?.GuideLines?.Concat(guideLines).ToList();

            var mainRouteOptions = MainRouteOptionsInternal(parameters.ObstacleCostFactor, parameters.PreferWalls, parameters.PreferWallsFactor,
                allGuideLines, followDist, parameters.BendFactor);

            mainRouteOptions.EnableRoutingBiases = parameters.BiasedHeuristic;
            mainRouteOptions.RoutingMargin = parameters.DistanceBetweenPipes;

            return mainRouteOptions;
        }

        /// <summary>
        /// Used when routing from connection options; the main route height is the start point's Z.
        /// </summary>
        public McRoutingOptions MainRouteOptions(RadiatorConnectionOptions options, AutoRouterSpace space,
            List<Radiator> radiators, int followDist)
        {
            var mainRouteZMm = options.StartPoint.Z;
            var pointConverter = _pointConverterFactory.GetPointConverter(space, RoutingType.McRoutingOptions);
            var guideLines = options.AddGuideLinesUnderRadiators
                ? _radiatorGuideLineMakerService.CreateGuideLinesUnderRadiator(radiators, mainRouteZMm, pointConverter)
                : new List<Line3D>();

            // Supplied guide lines are two-dimensional here and are lifted to the main route
            // height before they join the lines under the radiators.
            var allGuideLines = options?.GuideLines?.Select(gl => new Line3D(gl.StartPoint.ToPoint3D(mainRouteZMm),
                    gl.EndPoint.ToPoint3D(mainRouteZMm)))
                .Concat(guideLines).ToList();
            return MainRouteOptionsInternal(options.ObstacleCostFactor, options.PreferWalls, options.PreferWallsFactor, allGuideLines, followDist, options.BendFactor);
        }

        /// <summary>
        /// Takes the guide lines from the ordering data as they are and adds none under the
        /// radiators; the ordering service calls this with followDist -1.
        /// </summary>
        public McRoutingOptions MainRouteOptions(RadiatorOrderingData parameters, int followDist)
        {
            return MainRouteOptionsInternal(parameters.ObstacleCostFactor, parameters.PreferWalls, parameters.PreferWallsFactor,
                parameters.GuideLines, followDist, parameters.BendFactor);
        }

        private McRoutingOptions MainRouteOptionsInternal(double obstacleCostFactor, bool preferWalls, double preferWallsFactor,
            List<Line3D> guideLines, int followDist, double bendFactor)
        {
            // Routes allow only horizontal and vertical moves, with bendFactor as the cost of a
            // 90-degree turn and a fixed pipe size of 50.
            var res = new McRoutingOptions
            {
                Angle90Cost = bendFactor,
                Angles = AllowedAngles.HVOnly,
                PipeSize = 50,
                ObstacleCostFactor = obstacleCostFactor,
                PreferWalls = preferWalls,
                PreferWallsFactor = preferWallsFactor,
                MinPercentageNearWall = 50,
                WallAreaDepth = 60,
                //Simplify will make it less readable for debuggind
                SimplifyRoute = false,
                Type = RoutingType.McRoutingOptions,
                RouteType = RouteType.McRouteFaster,
                ObstacleCheckType = ObstacleCheckerType.FromSpace
            };
            // Each guide line becomes a two-point reference path; a null list gives no paths to
            // follow.
            res.PathsToFollow = guideLines?.Select(guideLine => new ReferencePathPart(new List<Point3D> { guideLine.StartPoint, guideLine.EndPoint }))
                .ToList() ?? new List<ReferencePathPart>();
            // By default, routes may follow guide lines at any position, with a 25 percent centre
            // factor and no set distance.
            res.FollowPathPosition = FollowPathPosition.Any;
            res.FollowCenterFactorPercentage = 25;
            res.DistanceToFollowedPath = 0;

            // A positive followDist switches to following the middle at that distance, weighting
            // the sides by 5 percent instead of the centre; zero or negative values keep the
            // defaults.
            if (followDist > 0)
            {
                res.FollowPathPosition = FollowPathPosition.Middle;
                res.FollowSidesFactorPercentage = 5;
                res.FollowCenterFactorPercentage = 0;
                res.DistanceToFollowedPath = followDist;
            }

            return res;
        }

        /// <summary>
        /// Options for the short route from the main pipe to a radiator: a simplified straight
        /// route with pipe size 10, starting along +Z, without obstacle checks or wall preference.
        /// </summary>
        public McRoutingOptions RadiatorRouteOptions(double bendFactor)
        {
            var routeOptions = new McRoutingOptions
            {
                Angle90Cost = bendFactor,
                Angles = AllowedAngles.HVOnly,
                PipeSize = 10,
                ObstacleCostFactor = 10,
                PreferWalls = false,
                PreferWallsFactor = 1,
                SimplifyRoute = true,
                Type = RoutingType.McRoutingOptions,
                RouteType = RouteType.StraightRoute,
                UseStartingDirection = true,
                StartingNormal = new Vector3D(0, 0, 1),
                ObstacleCheckType = ObstacleCheckerType.None
            };
            return routeOptions;
        }
    }
}
