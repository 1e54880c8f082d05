/*
 * Turns an ordered list of solution points into route segments, one from each point to the next,
 * with a unit direction at each end. With simplify on, runs of points along one straight line are
 * merged into a single segment by advancing the loop index. Segments of zero length, such as the
 * one built at the final point, are dropped.
 */
using System.Collections.Generic;
using UnderfloorHeating.Common.Models;
using SyveRia.Adapter.Extensions.MathNetNumerics;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;

namespace SyveRia.Adapter.Extensions.MAD;

public static class SolutionPointExtensions
{
    public static List<RouteSegment> ToMADRouteSegments(this List<SolutionPoint> routePoints, bool simplify = true)
    {
        var routeSegments = new List<RouteSegment>();
        
        for (int i = 0; i < routePoints.Count; i++)
        {
            var previousPoint = i > 0 ? routePoints[i - 1] : null;
            var point = routePoints[i];
            var nextPoint = i < routePoints.Count - 1 ? routePoints[i + 1] : null;
            var nextNextPoint = i < routePoints.Count - 2 ? routePoints[i + 2] : null;

            var position = point.ToMAD();
            // The start direction is the incoming heading from the previous point. The first point
            // uses the heading to the next point instead, and a lone point gets a zero vector.
            var pointDirection = previousPoint != null ? (point.Point2D - previousPoint.Point2D).ToMAD()
                : nextPoint != null ? (nextPoint.Point2D - point.Point2D).ToMAD()
                : new Vector2(0.0f);

            pointDirection = pointDirection.Length > 0 ? pointDirection / pointDirection.Length : pointDirection;
            var startPoint = new RoutePoint(position, pointDirection, 0.0);

            var endPosition = (nextPoint != null ? nextPoint.ToMAD() : position);
            // The end direction is the heading leaving the next point. When the next point is the
            // last one, it is this segment's own heading, and when there is no next point, it is
            // the start direction.
            var nextPointDirection = nextNextPoint != null && nextPoint != null ? (nextNextPoint.Point2D - nextPoint.Point2D).ToMAD()
                : nextPoint != null ? (nextPoint.Point2D - point.Point2D).ToMAD()
                : pointDirection;

            nextPointDirection = nextPointDirection.Length > 0 ? nextPointDirection / nextPointDirection.Length : nextPointDirection;
            var endPoint = new RoutePoint(endPosition, nextPointDirection, 0.0);

            if (simplify)
            {
                // Merges while the heading past the next point stays the same, another point
                // follows, and the straight leg from the start still matches. For (0,0), (1,0),
                // (2,0), (3,0), the loop advances i to 2 and yields one segment from (0,0) to
                // (3,0).
                while (pointDirection.IsAlmostEqual(nextPointDirection) && nextNextPoint != null
                       && LegFollows(point, nextPoint, nextPointDirection))
                {
                    i++;
                    nextPoint = nextNextPoint;
                    nextNextPoint = i < routePoints.Count - 2 ? routePoints[i + 2] : null;
                    endPosition = (nextPoint != null ? nextPoint.ToMAD() : position);
                    
                    nextPointDirection = nextNextPoint != null
                        ? (nextNextPoint.Point2D - nextPoint.Point2D).ToMAD()
                        : (nextPoint.Point2D - point.Point2D).ToMAD();
                    
                    nextPointDirection = nextPointDirection.Length > 0 ? nextPointDirection / nextPointDirection.Length : nextPointDirection;
                    endPoint = new RoutePoint(endPosition, nextPointDirection, 0.0);
                }
            }

            var routeSegment = new RouteSegment(startPoint, endPoint);
            if (routeSegment.Length > 0.0)
            {
                routeSegments.Add(routeSegment);
            }
        }

        return routeSegments;
    }

    public static Vector2 ToMAD(this SolutionPoint point)
    {
        return new Vector2(point.Point2D.X, point.Point2D.Y);
    }

    /// <summary>
    /// A zero-length leg counts as following, so duplicate points do not stop a merge.
    /// </summary>
    private static bool LegFollows(SolutionPoint from, SolutionPoint to, Vector2 direction)
    {
        var leg = (to.Point2D - from.Point2D).ToMAD();
        return leg.Length == 0 || (leg / leg.Length).IsAlmostEqual(direction);
    }
    
}
