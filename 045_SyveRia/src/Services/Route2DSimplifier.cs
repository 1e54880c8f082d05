/*
 * Drops intermediate route points that continue in a straight line. Consecutive points closer than
 * 0.01 are skipped, and a corner is kept only where the direction turns meaningfully more than 2
 * degrees. The first and last points are always kept.
 */
using SyveRia.Extensions;
using MathNet.Spatial.Euclidean;
using SyveRia.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace SyveRia.Services
{
    public class Route2DSimplifier : IRoute2DSimplifier
    {
        public List<Point2D> SimplifyRoute(List<Point2D> route)
        {
            // A null route or one with fewer than 3 points is returned as the same instance.
            if ((route?.Count ?? 0) < 3)
            {
                return route;
            }

            var first = 1;
            // Advances to the first segment of nonzero length. If every point coincides, only the
            // first and last points are returned.
            while (route[first - 1].DistanceTo(route[first]) < 0.01)
            {
                if (++first == route.Count)
                {
                    return new List<Point2D> { route[0], route[route.Count - 1] };
                }
            }

            var direction = new Line2D(route[first - 1], route[first]).Direction;
            var newRoute = new List<Point2D> { route[0] };
            // Each step compares segment i-1→i with the last kept direction, and a kept corner is
            // the shared point route[i-1].
            for (var i = 2; i < route.Count; i++)
            {
                if (route[i - 1].DistanceTo(route[i]) < 0.01)
                {
                    //pt has zero distance from previous ignore it
                    if (i == route.Count - 1)
                    {
                        // A duplicate final point is still appended so the route keeps its end.
                        newRoute.Add(route[i]);
                    }

                    continue;
                }

                var isLast = i == route.Count - 1;
                var newDirection = new Line2D(route[i - 1], route[i]).Direction;
                // Example: (0,0),(1,0),(2,0),(2,1) keeps (0,0),(2,0),(2,1), because on the last
                // segment route[i-1] is always added.
                if (newDirection.AngleTo(direction).Degrees.MeaningfullyGreaterThan(2) || isLast)
                {
                    newRoute.Add(route[i-1]);
                    direction = newDirection;
                }

                if (isLast)
                {
                    newRoute.Add(route[i]);
                }
            }

            return newRoute;
        }
    }
}
