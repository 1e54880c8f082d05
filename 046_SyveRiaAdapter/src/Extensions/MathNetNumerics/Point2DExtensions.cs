/*
 * Turns an ordered 2D polyline into route segments, one for each input point, each with start and
 * end locations and a direction at both ends; an empty list gives no segments.
 */
namespace SyveRia.Adapter.Extensions.MathNetNumerics;

using System.Collections.Generic;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Data.Result;
using MathNet.Spatial.Euclidean;

public static class Point2DExtensions
{
    public static List<RouteSegment> ToMADRouteSegments(this List<Point2D> routePoints)
    {
        List<RouteSegment> routeSegments = new();

        for(int i = 0; i < routePoints.Count; i++)
        {
            Point2D? previousPoint = i > 0 ? routePoints[i - 1] : null;
            var currentPoint = routePoints[i];
            Point2D? nextPoint = i < routePoints.Count - 1 ? routePoints[i + 1] : null;
            Point2D? nextNextPoint = i < routePoints.Count - 2 ? routePoints[i + 2] : null;

            var madStartPoint = currentPoint.ToMAD();

            // The start direction runs from the previous point to this one, or toward the next
            // point for the first point; a lone point gets the Vector2(0) default.
            var startDirection = previousPoint is not null ? (currentPoint - previousPoint.Value).ToMAD() : nextPoint is not null ? (nextPoint.Value - currentPoint).ToMAD() : new Vector2(0);
            var startPoint = new RoutePoint(madStartPoint, startDirection, 0);

            var endLocation = nextPoint is not null ? nextPoint.Value.ToMAD() : madStartPoint;
            // Example with points A, B, C: segment 0 runs from A to B with directions B-A and C-B;
            // segment 1 runs from B to C with B-A and C-B; segment 2 starts and ends at C, with
            // C-B at both ends.
            var endDirectionStart = nextNextPoint is not null && nextPoint is not null ? (nextNextPoint.Value - nextPoint.Value).ToMAD() : nextPoint is not null ? (nextPoint.Value - currentPoint).ToMAD() : startDirection;
            var endPoint = new RoutePoint(endLocation, endDirectionStart, 0);

            var segment = new RouteSegment(startPoint, endPoint);

            routeSegments.Add(segment);
        }

        return routeSegments;
    }
}
