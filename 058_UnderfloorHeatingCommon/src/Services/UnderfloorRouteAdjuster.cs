/*
 * Moves U-turns in a pipe route closer to the room's inner boundary. The route is simplified
 * first. Each middle segment about one pipeDistance long is then tested: its neighbouring runs
 * must point in opposite directions, and both turn points must lie within a distance band of the
 * boundary. When these hold, both turn points are shifted together towards the room edge ahead of
 * them. Points are changed in place, so a moved point is seen by the next iteration.
 */
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models.Geometry;
using SyveRia.Utils.MathNet;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.Common.Services
{
    public class UnderfloorRouteAdjuster : IUnderfloorRouteAdjuster
    {
        private readonly IRoute2DSimplifier _route2DSimplifier;
        /// <summary>
        /// A turn point closer to the boundary than this is left where it is.
        /// </summary>
        private static double _distanceTolerance = 5;

        public UnderfloorRouteAdjuster(IRoute2DSimplifier route2DSimplifier)
        {
            _route2DSimplifier = route2DSimplifier;
        }

        public List<Point2D> AdjustRouteToInnerEdges(List<Point2D> route, Polygon2D roomInnerArea, double pipeDistance)
        {
            var points = _route2DSimplifier.SimplifyRoute(route).ToArray();

            // The loop bound keeps i - 1 and i + 2 inside the array, so routes of three points or
            // fewer come back unchanged.
            for (var i = 1; i < points.Length - 2; i++)
            {
                var middleSegment = new Line2D(points[i], points[i + 1]);
                // A middle segment of about one pipe spacing is the short end of a possible
                // U-turn.
                if (middleSegment.Length.NearlyEquals(pipeDistance))
                {
                    var connectedSegment1 = new Line2D(points[i - 1], points[i]);
                    var connectedSegment2 = new Line2D(points[i + 1], points[i + 2]);

                    var distance1 = roomInnerArea.ToPolyLine2D().ClosestPointTo(points[i]).DistanceTo(points[i]);
                    var distance2 = roomInnerArea.ToPolyLine2D().ClosestPointTo(points[i + 1]).DistanceTo(points[i + 1]);
                    var distance1IsValid = distance1.MeaningfullyGreaterThan(_distanceTolerance) && distance1.MeaningfullyLessThan(2 * pipeDistance);
                    var distance2IsValid = distance2.MeaningfullyGreaterThan(_distanceTolerance) && distance2.MeaningfullyLessThan(2 * pipeDistance);

                    // Both runs must be at least two spacings long and point in opposite
                    // directions, for example one along +X and the other along -X.
                    if (connectedSegment1.Length.MeaningfullyGreaterThanOrEqual(2 * pipeDistance)
                        && connectedSegment2.Length.MeaningfullyGreaterThanOrEqual(2 * pipeDistance)
                        && connectedSegment1.Direction.AngleTo(connectedSegment2.Direction).Degrees.NearlyEquals(180)
                        && distance1IsValid
                        && distance2IsValid)
                    {
                        // Reversing segment 2 makes both probes point the same way, two spacings
                        // past their turn points.
                        var connectedSegment1Extension = new LineSegment2D(points[i], points[i] + connectedSegment1.Direction * 2 * pipeDistance);
                        var connectedSegment2Extension = new LineSegment2D(points[i + 1], points[i + 1] + connectedSegment2.Direction * -2 * pipeDistance);
                        
                        // The first room edge that crosses the probe gives the hit point, tested
                        // with a 10 degree angle tolerance after the edge is lengthened by 10%.
                        // When no edge crosses, the default tuple has result false.
                        var intersectionResult1 = roomInnerArea.Edges.Select(e => (result: ExtendLine(e, 10).TryIntersect(connectedSegment1Extension, out var newPoint, Angle.FromDegrees(10)), newPoint)).FirstOrDefault(r => r.result);
                        var intersectionResult2 = roomInnerArea.Edges.Select(e => (result: ExtendLine(e, 10).TryIntersect(connectedSegment2Extension, out var newPoint, Angle.FromDegrees(10)), newPoint)).FirstOrDefault(r => r.result);

                        // A missed hit gives 0, which fails the check below and leaves both points
                        // unchanged.
                        var intersectionDistance1 = intersectionResult1.result ? intersectionResult1.newPoint.DistanceTo(points[i]) : 0;
                        var intersectionDistance2 = intersectionResult2.result ? intersectionResult2.newPoint.DistanceTo(points[i + 1]) : 0;

                        if (intersectionDistance1.MeaningfullyGreaterThan(0) && intersectionDistance2.MeaningfullyGreaterThan(0))
                        {
                            // Both points move by the same, smaller distance, so the middle
                            // segment keeps its length and direction. For example, hits at 30 and
                            // 45 move both points by 30.
                            var minIntersectionDistance = Math.Min(intersectionDistance1, intersectionDistance2);
                            var newPoint1 = points[i] + minIntersectionDistance * connectedSegment1Extension.Direction;
                            var newPoint2 = points[i + 1] + minIntersectionDistance * connectedSegment2Extension.Direction;

                            points[i] = newPoint1;
                            points[i + 1] = newPoint2;
                        }
                    }
                }
            }

            return points.ToList();
        }

        /// <summary>
        /// The extra length is split evenly over both ends: a 200 long edge with 10 gains 10 at
        /// each end, 220 in total.
        /// </summary>
        private LineSegment2D ExtendLine(LineSegment2D lineSegment, double percentage)
        {
            var extendAmount = lineSegment.Length * percentage / 100 / 2;
            var extendedStartPoint = lineSegment.StartPoint + lineSegment.Direction * -extendAmount;
            var extendedEndPoint = lineSegment.EndPoint + lineSegment.Direction * extendAmount;

            return new LineSegment2D(extendedStartPoint, extendedEndPoint);
        }
    }
}
