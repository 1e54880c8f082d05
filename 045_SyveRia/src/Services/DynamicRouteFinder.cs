/*
 * Runs one A* pipe route from a fixed start cell, direction and normal, using the cell service for
 * every search callback and turning the resulting node path into pipe parts. A companion converter
 * passes points through unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using SyveRia.Internals.Algorithms.AStar;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Utilities;
using MathNet.Spatial.Euclidean;

namespace SyveRia.Services
{
    public class DynamicRouteFinder : IRouteFinder
    {
        private readonly DynamicCellRouteFinderService _cellRouteFinderService;
        private readonly Vector3D _startingDirection;
        private readonly Vector3D _startingNormal;
        private readonly Point3<int> _startPoint;

        public DynamicRouteFinder(
            IDynamicCostCalculator dynamicCostCalculator,
            IDynamicPositionChecker dynamicPositionChecker,
            int forwardDistance,
            Vector3D startingDirection,
            Vector3D startingNormal,
            Point3<int> startPoint,
            List<Point3<int>> endPoints,
            double radiusPerDiameter,
            AutoRouterSpace space,
            McRoutingOptions options)
        {
            // The search settings are fixed here, so each later call reuses the same end points,
            // obstacles and options.
            _cellRouteFinderService = new DynamicCellRouteFinderService(dynamicCostCalculator, dynamicPositionChecker, forwardDistance, startingDirection, endPoints, radiusPerDiameter, space, options);
            _startingNormal = startingNormal;
            _startPoint = startPoint;
            _startingDirection = startingDirection;
        }

        /// <summary>
        /// Compute the route from the starting point to the target {Cell}
        /// </summary>
        public (bool, double, List<IPipeworkPart>) FindShortestRoute(McRoutingOptions options)
        {
            // Clears visited cells and restarts the time limit, so repeated calls search afresh.
            _cellRouteFinderService.Reset();
            var pathNodes = AStarSearch.Search(new DynamicAStartSearchNode { Point = _startPoint, Direction = _startingDirection, Normal = _startingNormal }, _cellRouteFinderService, out float cost, null, null, null);

            // Success means the search returned a path. A null path becomes an empty part list,
            // and the pipe size comes from this call's options.
            return (pathNodes != null, cost, _cellRouteFinderService.GetPipeParts(pathNodes ?? Enumerable.Empty<DynamicAStartSearchNode>(), options.PipeSize));
        }
    }

    /// <summary>
    /// Returns every point unchanged; the virtual methods delegate to the cell-midpoint methods, so
    /// a subclass can change the mapping.
    /// </summary>
    public class DynamicRouterPointConverter : IAbsolutePointToAbsoluteCellMidPointConverter, IPointConverter<int, double>
    {
        public Point3<double> ConvertToEquivalentCellMidPoint3(Point3<double> point)
        {
            return point;
        }

        public Point2<int> ConvertToEquivalentCellMidPoint2(Point2<int> point)
        {
            return point;
        }

        public virtual Point3<double> ConvertToPoint3(Point3<double> point)
        {
            return ConvertToEquivalentCellMidPoint3(point);
        }

        public virtual Point2<int> ConvertToPoint2(Point2<int> point)
        {
            return ConvertToEquivalentCellMidPoint2(point);
        }
    }

}
