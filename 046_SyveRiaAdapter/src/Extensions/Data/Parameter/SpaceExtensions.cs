/*
 * Converts a space into the router's legacy form and works out the geometry that conversion needs.
 * ToLegacy gets a bounding box widened by half from GetSizeAndLeftBottom and converts rooms and
 * obstacles. When the preferences ask for space boundaries, it also runs CheckBoundaryWall on each
 * obstacle against the segments from GetApartmentBoundaries. GetApartmentBoundaries keeps room
 * outline segments that have no room on one side, found by probing points on both sides of each
 * segment, and trims those that are only partly shared. CheckBoundaryWall gives walls and doorways
 * lying along those boundaries the outer wall preference weight.
 */
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using MathNet.Spatial.Euclidean;
using SyveRia.Adapter.Data;
using SyveRia.Adapter.Extensions.MAD;
using SyveRia.Adapter.Extensions.MAD.Data.Parameter;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveRia.Adapter.Extensions.Data.Parameter
{
    public static class SpaceExtensions
    {
        /// <summary>
        /// Shared distance limit: the offset passed to GetOffsettedPoints, the farthest a wall
        /// polygon may sit from a boundary line, and the distance within which a boundary end
        /// counts as lying on the wall.
        /// </summary>
        private const double DISTANCE_MARGIN = 150;
        public static AutoRouterSpace ToLegacy(this ISpace space, IRoutePreferences preferences)
        {
            (Point3<double> size, Point3<double> leftBottom) = space.GetSizeAndLeftBottom(1.5);
            List<SyveRia.Models.Obstacle> obstacles = space.Obstacles.ToList().ConvertAll(obstacle =>
            {
                var legacyObstacle = obstacle.ToLegacy();
                // A null preferences object or a false flag leaves every obstacle exactly as
                // converted.
                if (preferences?.PreferSpaceBoundaries == true)
                {
                    // The boundary list is built again from all rooms for each obstacle.
                    CheckBoundaryWall(space.GetApartmentBoundaries(), legacyObstacle);
                }
                return legacyObstacle;
            });

            return new AutoRouterSpace
            {
                Rooms = space.Rooms.ToList().ConvertAll(r =>
                {
                    return r.ToLegacy();
                }),
                AngleDeg = DefaultValues.RadiatorConnection.defaultAngleDeg,
                GridLength = DefaultValues.RadiatorConnection.defaultGridLength,
                LeftBottomPoint = leftBottom,
                Obstacles = obstacles,
                Size = size,
            };
        }

        /// <summary>
        /// Get bounding box (size, left bottom) of floor apartment
        /// </summary>
        public static (Point3<double> Size, Point3<double> LeftBottom) GetSizeAndLeftBottom(this ISpace space, double multiplier)
        {
            // Get bounding box of each room
            var sizesAndOffsets = space.Rooms.Select(r => r.Geometry.GetSizeAndOffset()).ToList();
            // Calculate left bottom of bounding box
            Point3<double> leftBot = sizesAndOffsets.Aggregate(sizesAndOffsets[0].Offset, (accum, tuple) =>
                new Point3<double>(Math.Min(accum.X, tuple.Offset.X), Math.Min(accum.Y, tuple.Offset.Y), Math.Min(accum.Z, tuple.Offset.Z)));

            // Calculate top right corner of bounding box
            Point3<double> topRight = sizesAndOffsets.Aggregate(new Point3<double>(0, 0, 0), (accum, tuple) =>
            {
                // Each room's far corner is measured from the overall left bottom, so topRight
                // holds the extent of all rooms, not an absolute point.
                Point3<double> top = new Point3<double>(tuple.Size.X + tuple.Offset.X, tuple.Size.Y + tuple.Offset.Y, tuple.Size.Z + tuple.Offset.Z);
                Point3<double> relative = new Point3<double>(top.X - leftBot.X, top.Y - leftBot.Y, top.Z - leftBot.Z);
                return new Point3<double>(Math.Max(accum.X, relative.X), Math.Max(accum.Y, relative.Y), Math.Max(accum.Z, relative.Z));
            });

            // Create the final bounding box with new size, so that even the rotations won't be clipped by the new bounding box
            Point3<double> paddedSize = new Point3<double>(topRight.X * multiplier, topRight.Y * multiplier, topRight.Z * multiplier);
            // Half of the added size goes to each side, which keeps the rooms centred. Example:
            // rooms spanning X 100 to 1100 give an extent of 1000; with 1.5 the size is 1500, the
            // difference is 500, and the left bottom X becomes 100 - 250 = -150.
            Point3<double> relSizeDifference = new Point3<double>(paddedSize.X - topRight.X, paddedSize.Y - topRight.Y, paddedSize.Z - topRight.Z);
            Point3<double> leftBottom = new Point3<double>(leftBot.X - relSizeDifference.X / 2, leftBot.Y - relSizeDifference.Y / 2, leftBot.Z - relSizeDifference.Z / 2);
            return (paddedSize, leftBottom);
        }

        /// <summary>
        /// Get apartment (house) boundaries
        /// </summary>
        public static List<LineSegment2> GetApartmentBoundaries(this ISpace space)
        {
            // Every room outline is split into segments, so a wall shared by two rooms shows up
            // once for each room.
            return space.Rooms.SelectMany(r => r.GetOutline().GetLineSegments()).ToList().Select(seg =>
            {
                bool found = false;
                IRoom closesRoom = null;
                // A segment for which GetOffsettedPoints returns false is never a boundary.
                if (seg.GetOffsettedPoints(DISTANCE_MARGIN, out Vector2 offsettedPointAL, out Vector2 offsettedPointBL))
                {
                    // Normals in 2D area illustrated here: https://stackoverflow.com/questions/53729073/why-are-these-two-normal-vectors-in-opposite-directions
                    Vector2 ccNormDirection = seg.Direction.PerpendicularCounterClockwise().Normalize();
                    Vector2 cNormDirection = seg.Direction.PerpendicularClockwise().Normalize();

                    // Probes lie 500 to each side of both offset points, so a room counts only if
                    // it contains a probe point.
                    Vector2 pt1OnRight = Vector2.Sum(offsettedPointAL, cNormDirection.Multiply(500));
                    Vector2 pt1OnLeft = Vector2.Sum(offsettedPointAL, ccNormDirection.Multiply(500));
                    Vector2 pt2OnRight = Vector2.Sum(offsettedPointBL, cNormDirection.Multiply(500));
                    Vector2 pt2OnLeft = Vector2.Sum(offsettedPointBL, ccNormDirection.Multiply(500));

                    // FirstOrDefault takes one room per probe, so each side adds at most 1 to the
                    // counts below, and a point covered on both sides counts 2.
                    var roomRightOfPt1 = space.Rooms.FirstOrDefault(r => r.IsPointInside(pt1OnRight));
                    var roomLeftOfPt1 = space.Rooms.FirstOrDefault(r => r.IsPointInside(pt1OnLeft));
                    var roomRightOfPt2 = space.Rooms.FirstOrDefault(r => r.IsPointInside(pt2OnRight));
                    var roomLeftOfPt2 = space.Rooms.FirstOrDefault(r => r.IsPointInside(pt2OnLeft));

                    // One way of a liner segment is not covered by any room => boundary is found
                    // which corresponds to one side of wall
                    int pt1SpacesCnt = (roomRightOfPt1 != null ? 1 : 0) + (roomLeftOfPt1 != null ? 1 : 0);
                    int pt2SpacesCnt = (roomRightOfPt2 != null ? 1 : 0) + (roomLeftOfPt2 != null ? 1 : 0);

                    // Example: rooms on both sides at point 1 but on only one side at point 2 give
                    // counts 2 and 1. The segment is then a boundary that is only partly shared,
                    // and a room is picked to trim against. Equal counts leave that room null and
                    // keep the segment whole.
                    found = pt1SpacesCnt < 2 || pt2SpacesCnt < 2;
                    if(found && pt1SpacesCnt != pt2SpacesCnt)
                    {
                        // The room picked is the one at the fully covered point on the side that
                        // is empty at the other point.
                        if(pt1SpacesCnt == 2)
                        {
                            closesRoom = roomRightOfPt2 == null ? roomRightOfPt1 : roomLeftOfPt1;
                        }
                        else if(pt2SpacesCnt == 2)
                        {
                            closesRoom = roomRightOfPt1 == null ? roomRightOfPt2 : roomLeftOfPt2;
                        }
                    }
                }
                return (seg, found, closesRoom);
            }).Where(boundaryTuple => boundaryTuple.found).Select(tuple =>
            {
                // Trim boundaries per nearst room
                if (tuple.Item3 == null)
                    return tuple.Item1;

                // The endpoint farther from that room's vertices is kept. The segment is then cut
                // short at the projection, onto the segment's line, of the room vertex nearest to
                // that endpoint.
                List<IVector2> vertices = tuple.Item3.GetOutline().Vertices.ToList();
                Vector2 startPt = tuple.Item1.Start;
                double minDistance = vertices.Min(v => v.DistanceTo(startPt));
                double minDistanceEnd = vertices.Min(v => v.DistanceTo(tuple.Item1.End));
                if (minDistanceEnd > minDistance)
                {
                    startPt = tuple.Item1.End;
                }
                IVector2 closestPoint = vertices.OrderBy(v => startPt.DistanceTo(v)).First();
                IVector2 projPoint = tuple.Item1.NearestPointOnLine(closestPoint);
                return new LineSegment2(startPt, projPoint);
            }).ToList();
        }

        private static void CheckBoundaryWall(List<BelviLix.AutoDesign.Models.Data.Numerics.LineSegment2> boundaries, SyveRia.Models.Obstacle o)
        {
            // Only wall and doorway obstacles are rated; all other obstacles keep their weight.
            if (o.Type == SyveRia.Enums.ObstacleType.WallObstacle || o.Type == SyveRia.Enums.ObstacleType.DoorWayObstacle)
            {
                double boundaryCoverage = 0;
                var wallLen = o.Width;

                var wallDir = o.WidthDirection;
                boundaries.ForEach(seg =>
                {
                    // Only boundaries parallel to the wall's width direction, within 1e-10, can
                    // add coverage.
                    if (seg.Direction.ToVector2D().IsParallelTo(wallDir, tolerance: 0.0000000001))
                    {
                        // A boundary whose line lies farther than DISTANCE_MARGIN from every
                        // polygon vertex is skipped.
                        if(o.Polygon2D.Vertices.Min(v => seg.NearestPointOnLine(new BelviLix.AutoDesign.Models.Data.Numerics.Vector2(v.X, v.Y)).DistanceTo(new BelviLix.AutoDesign.Models.Data.Numerics.Vector2(v.X, v.Y))) > DISTANCE_MARGIN)
                        {
                            return;
                        }
                        double startOnWallDst = o.Polygon2D.Edges.Min(wSeg => wSeg.ClosestPointTo(seg.Start.ToPoint2D()).DistanceTo(seg.Start.ToPoint2D()));
                        double endOnWallDst = o.Polygon2D.Edges.Min(wSeg => wSeg.ClosestPointTo(seg.End.ToPoint2D()).DistanceTo(seg.End.ToPoint2D()));
                        double startDst = o.Polygon2D.Vertices.Min(v => seg.Start.DistanceTo(new Vector2(v.X, v.Y)));
                        double endDst = o.Polygon2D.Vertices.Min(v => seg.End.DistanceTo(new Vector2(v.X, v.Y)));
                        // An end within DISTANCE_MARGIN of the polygon's edges counts in full.
                        // Otherwise the distance from that end to the nearest polygon vertex is
                        // taken off the length.
                        bool cutFromStart = startOnWallDst < DISTANCE_MARGIN;
                        bool cutFromEnd = endOnWallDst < DISTANCE_MARGIN;
                        // Example: a 2000 long segment whose start is 500 and end 700 from the
                        // nearest vertices, neither on the wall, leaves 800; against a 1000 wide
                        // wall that adds 0.8.
                        double boundaryLen = seg.Length - (cutFromStart ? 0 : startDst) - (cutFromEnd ? 0 : endDst);
                        if(boundaryLen > 0)
                            boundaryCoverage += boundaryLen / wallLen;
                    }
                });

                // Coverage from all matching boundaries is summed, so it can exceed 1. For width
                // 1000 the threshold is 1 - 0.15 - 0.25 = 0.6, so the 0.8 above passes. A zero
                // width makes the threshold negative infinity.
                var coverageThreshold = 1 - (DISTANCE_MARGIN / wallLen) - 0.25;
                if (boundaryCoverage > coverageThreshold)
                {
                    // The factor for an outer wall replaces the weight set during conversion.
                    o.NearCellPreferWeight = SyveRia.Adapter.Extensions.MAD.EnumExtensions.GetNearCellPreferFactor(BelviLix.AutoDesign.Models.Enums.ObstacleType.OuterWall);
                }
            }
        }
    }
}
