/*
 * Reduces a polyline to its corners: it keeps the first and last points and each point where the
 * heading turns meaningfully more than 2 degrees.
 */
using System.Collections.Generic;
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Interfaces;

namespace UnderfloorHeating.BL.Services
{
    public class Route2DSimplifier : IRoute2DSimplifier
    {
        public List<Point2D> SimplifyRoute(List<Point2D> route)
        {
            if ((route?.Count ?? 0) < 3)
                return route;

            // Leading points that repeat the start are skipped, since a line needs two distinct
            // points.
            var first = 1;
            while (route[first - 1].DistanceTo(route[first]) < 0.01)
            {
                // If every point lies within 0.01 of its predecessor, there is no direction, so
                // only the start and end are returned.
                if (++first == route.Count)
                    return new List<Point2D> { route[0], route[route.Count - 1] };
            }

            var currentDirection = new Line2D(route[first - 1], route[first]).Direction;
            var newRoute = new List<Point2D>
            {
                route[0]
            };

            for (var i = first; i < route.Count; i++)
            {
                var isLastOfRoute = i == route.Count - 1;

                var newDirection = new Line2D(route[i - 1], route[i]).Direction;
                // For (0,0),(1,0),(2,0),(2,1) the heading stays (1,0) until the last segment turns
                // 90 degrees, so (2,0) is kept, giving (0,0),(2,0),(2,1).
                var directionChanged = (newDirection.AngleTo(currentDirection).Degrees).MeaningfullyGreaterThan(2);
                if (directionChanged || isLastOfRoute)
                {
                    // The point before the turn is the corner; on the final segment it is added
                    // even without a turn.
                    newRoute.Add(route[i - 1]);
                    currentDirection = newDirection;
                }

                if (isLastOfRoute)
                    newRoute.Add(route[i]);
            }

            return newRoute;
        }
    }
}
