/*
 * Chooses which side of a heating route the return pipe takes. It finds the first straight stretch
 * of the simplified route that runs along a room wall, then checks which side of that stretch the
 * wall lies on. The route is reduced by the injected simplifier, split into segments and compared
 * with the room's edges. The result is None when no routing pattern is set. It is OnRight when the
 * wall lies about 90° counterclockwise of the stretch's direction or no stretch is found, and
 * OnLeft otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using MoreLinq;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.Common.Services
{
    public class DoublePipeOrderManager : IDoublePipeOrderManager
    {
        private readonly IRoute2DSimplifier _route2DSimplifier;
        public DoublePipeOrderManager(IRoute2DSimplifier route2DSimplifier)
        {
            _route2DSimplifier = route2DSimplifier;
        }
        public ReturnRoutePosition ResolveReturnPipePosition(
            List<Point2D> route,
            BranchAndBoundRouteParameters parameters)
        {
            if (parameters.RoutingMethod == RoutingPattern.None)
                return ReturnRoutePosition.None;

            var routeLines = _route2DSimplifier.SimplifyRoute(route)
                .Pairwise((p1, p2) => new Line2D(p1, p2))
                .ToList();
            var roomLines = parameters.Room.Area.Edges.ToList();

            // A segment counts as next to a wall within the wall clearance plus one and a half
            // pipe spacings; for example, DistanceFromWall 150 and PipeDistance 100 give 300.
            var maxDistanceFromWall = parameters.DistanceFromWall +
                                      (parameters.PipeDistance*1.5);

            // Takes the first segment longer than 1.5 pipe spacings that is within 10° of parallel
            // to a room edge whose start point lies closer than the limit to the segment. Line2D
            // is a struct, so when nothing matches this is the default value with zero length.
            var routePart = routeLines
                .FirstOrDefault(rp => rp.Length > parameters.PipeDistance*1.5 &&
                                      roomLines.Any(rl => rl.IsParallelTo(new LineSegment2D(rp.StartPoint, rp.EndPoint),
                                                              Angle.FromDegrees(10)) &&
                                                          rp.ClosestPointTo(rl.StartPoint).DistanceTo(rl.StartPoint) <
                                                          maxDistanceFromWall));

            if (routePart.Length > 0)
            {
                // Repeats the same predicate to recover the edge that made the segment match, so
                // First cannot come up empty here.
                var nextToLine = roomLines.First(rl => rl.IsParallelTo(new LineSegment2D(routePart.StartPoint, routePart.EndPoint),
                                                           Angle.FromDegrees(10)) &&
                                                       routePart.ClosestPointTo(rl.StartPoint).DistanceTo(rl.StartPoint) < maxDistanceFromWall);
                var nextToLineAsLine = new Line2D(nextToLine.StartPoint, nextToLine.EndPoint);

                var wallDirection = routePart.Direction;

                // Projects the segment start onto the wall line and back onto the segment, giving
                // a short crossing line from segment to wall.
                var toPoint = nextToLineAsLine.ClosestPointTo(routePart.StartPoint);
                var fromPoint = routePart.ClosestPointTo(toPoint);

                // Equal points mean the segment lies on the wall line and has no side, so the
                // method falls through to OnRight.
                if (fromPoint != toPoint)
                {
                    var nextToWallActualLine = new Line2D(fromPoint, toPoint);
                    // Counterclockwise angle from the travel direction to the wall; within 1° of
                    // 90 means the wall is on the left, and the result stays OnRight.
                    var angle = wallDirection.SignedAngleTo(nextToWallActualLine.Direction, false);
                    if (angle.Degrees.NearlyEquals(90, 1) == false)
                    {
                        return ReturnRoutePosition.OnLeft;
                    }
                }
            }

            return ReturnRoutePosition.OnRight;
        }
    }
}
