/*
 * Joins two routes into one list and removes consecutive points that nearly coincide, such as the
 * end of the first route repeating the start of the second.
 */
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using MoreLinq;
using UnderfloorHeating.BL.Interfaces;

namespace UnderfloorHeating.BL.Services
{
    public class RouteCombiner : IRouteCombiner
    {
        public List<Point2D> CombineRoutes(List<Point2D> route1, List<Point2D> route2)
        {
            var combinedRoute = route1.Concat(route2).ToList();
            var combinedRouteSegments = combinedRoute.Pairwise((p1, p2) => (Point1: p1, Point2: p2, AreEquals: p1.DistanceTo(p2).NearlyEquals(0)))
                .Where(i => !i.AreEquals)
                .ToList();

            // Each kept segment contributes its start point, and the last one also contributes its
            // end; with no kept segments the result is empty.
            combinedRoute = combinedRouteSegments.SelectMany((i, index) => index == combinedRouteSegments.Count - 1 ? new[] { i.Point1, i.Point2 } : new[] { i.Point1 })
                .Flatten()
                .OfType<Point2D>()
                .ToList();

            return combinedRoute;
        }
    }
}
