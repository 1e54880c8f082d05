using System;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Extensions;
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using SyveRia.Interfaces;
using SyveRia.Models;
using MoreLinq;

namespace SyveRia.Services
{
    /// <summary>
    /// Service used for determining which parts of pipe are located inside routing rooms.
    /// </summary>
    public class ReferencePathCutterService : IReferencePathCutterService
    {
        /// <summary>
        /// Method finds parts of pipe located inside the provided routing rooms.
        /// </summary>
        /// <param name="referencePaths">Paths to evaluate.</param>
        /// <param name="pipeDiameter">Pipe diameter (required for finding path parts).</param>
        /// <param name="rooms">List of routing rooms to check.</param>
        public List<RoomReferencePaths> GetRoomPaths(IEnumerable<IEnumerable<Point3D>> referencePaths, double pipeDiameter, IEnumerable<AutoRouterRoom> rooms)
        {
            // Results for all reference paths are appended in input order, and a null
            // referencePaths gives an empty list rather than an exception.
            var roomPaths = new List<RoomReferencePaths>();

            referencePaths?.ForEach(path =>
                roomPaths = roomPaths.Concat(GetRoomPathsForRefPath(path, pipeDiameter, rooms)).ToList());

            return roomPaths;
        }

        /// <summary>
        /// Method finds parts of pipe located inside the provided routing rooms.
        /// </summary>
        /// <param name="referencePath">Path to evaluate.</param>
        /// <param name="pipeDiameter">Pipe diameter (required for finding path parts).</param>
        /// <param name="rooms">List of routing rooms to check.</param>
        private List<RoomReferencePaths> GetRoomPathsForRefPath(IEnumerable<Point3D> referencePath, double pipeDiameter, IEnumerable<AutoRouterRoom> rooms)
        {
            // Rooms the path never enters are dropped, so the result holds only rooms with at
            // least one segment; null rooms gives an empty list.
            return rooms?.Select(room => GetRoomReferencePaths(room, pipeDiameter, referencePath))
                .Where(roomRefPaths => roomRefPaths.ReferenceSegments?.Any() == true)
                .ToList() ?? new List<RoomReferencePaths>();
        }

        /// <summary>
        /// Method finds all relevant information about reference path located inside the room.
        /// </summary>
        /// <param name="room">Room to check.</param>
        /// <param name="pipeDiameter">Pipe diameter (required for finding path parts).</param>
        /// <param name="referencePath">Reference path to evaluate.</param>
        private RoomReferencePaths GetRoomReferencePaths(AutoRouterRoom room, double pipeDiameter, IEnumerable<Point3D> referencePath)
        {
            // Room code and polygon are set before the null check so a null path still yields an
            // identifiable entry with no segments.
            var roomReferencePaths = new RoomReferencePaths { RoomCode = room.Name, RoomPolygon2D = room.Area };

            // Null path case
            if (referencePath == null)
                return roomReferencePaths;

            // Segments
            var segments = referencePath.Pairwise((pt1, pt2) => new
                {
                    Point1 = pt1,
                    Point2 = pt2,
                    Point1InsideRoom = room.Area.EnclosesPoint(new Point2D(pt1.X, pt1.Y)),
                    Point2InsideRoom = room.Area.EnclosesPoint(new Point2D(pt2.X, pt2.Y)),
                    IsVertical = pt1.DistanceTo(new Point3D(pt2.X, pt2.Y, pt1.Z)) < 10 && Math.Abs(pt1.Z - pt2.Z) > 10
                })
                // Reference path can have intersections with room edges: a segment with both ends
                // outside is kept when it crosses the room, i.e. meets its edges at points 10 or more
                // apart; one that only touches a corner meets them at one point and is dropped.
                .Where(info =>
                {
                    if (info.Point1InsideRoom || info.Point2InsideRoom)
                        return true;
                    var line = new LineSegment2D(new Point2D(info.Point1.X, info.Point1.Y), new Point2D(info.Point2.X, info.Point2.Y));
                    var edgePts = new List<Point2D>();
                    foreach (var roomLine in room.Area.Edges)
                        if (roomLine.TryIntersect(line, out var edgePt, Angle.FromDegrees(10)))
                            edgePts.Add(edgePt);
                    return edgePts.Any(pt => pt.DistanceTo(edgePts.First()) >= 10);
                })
                .ToList();

            // For each segment find out if it is located inside the room and how is it located
            roomReferencePaths.ReferenceSegments = segments?
                .Select(seg =>
                {
                    // A vertical segment is kept whole: its two ends differ by under 10 in plan
                    // and by over 10 in height, so clipping against room edges in plan is
                    // meaningless.
                    if (seg.IsVertical)
                        return new RoomReferenceSegment
                        {
                            Diameter = pipeDiameter,
                            StartPoint = seg.Point1,
                            EndPoint = seg.Point2
                        };

                    // Clipping is done in plan only; the Z of the clipped end is taken from the
                    // original end point it replaces.
                    var segLineSegment2D = new LineSegment2D(new Point2D(seg.Point1.X, seg.Point1.Y),
                        new Point2D(seg.Point2.X, seg.Point2.Y));
                    var intersectPoints = room.Area.Edges
                        .Select(roomLine =>
                        {
                            // Edges within 10 degrees of parallel to the segment are treated as
                            // not intersecting.
                            var intersects = roomLine.TryIntersect(segLineSegment2D, out var intersectPoint,
                                Angle.FromDegrees(10));
                            return new { IntersectFound = intersects, IntersectionPt = intersectPoint };
                        })
                        .Where(info => info.IntersectFound &&
                                       segLineSegment2D.ClosestPointTo(info.IntersectionPt)
                                           .DistanceTo(info.IntersectionPt) < 10)
                        .Select(info => info.IntersectionPt).ToList();

                    // Find start point and end point of segment
                    var startPt = seg.Point1;
                    var endPt = seg.Point2;

                    // With no intersection found, the whole segment is kept even if only one end
                    // is inside the room.
                    if (intersectPoints.Count > 0)
                    {
                        // Segment is partly inside room (since it is intersecting with room edges)
                        var nrOfInsidePts = (seg.Point1InsideRoom ? 1 : 0) + (seg.Point2InsideRoom ? 1 : 0);

                        // Segments with no end inside survive the earlier filter only when they
                        // cross the room, so the count here is 0, 1 or 2.
                        switch (nrOfInsidePts)
                        {
                            case 0:
                                // Both ends outside: each end is moved onto the crossing point
                                // nearest to it, e.g. (0,0,5)->(30,0,5) across a room from x=10 to
                                // x=20 becomes (10,0,5)->(20,0,5).
                                var entryPt = intersectPoints.OrderBy(pt => pt.DistanceTo(segLineSegment2D.StartPoint)).First();
                                var exitPt = intersectPoints.OrderBy(pt => pt.DistanceTo(segLineSegment2D.EndPoint)).First();
                                startPt = new Point3D(entryPt.X, entryPt.Y, seg.Point1.Z);
                                endPt = new Point3D(exitPt.X, exitPt.Y, seg.Point2.Z);
                                break;
                            case 1:
                                // One end inside and one edge crossing: the outside end is moved
                                // onto the crossing point, e.g. (0,0,5)->(20,0,5) with the edge at
                                // x=10 becomes (0,0,5)->(10,0,5) when the first end is inside.
                                if (intersectPoints.All(pt => pt.DistanceTo(intersectPoints.First()) < 10))
                                {
                                    if (seg.Point1InsideRoom)
                                        endPt = new Point3D(intersectPoints.First().X, intersectPoints.First().Y, seg.Point2.Z);
                                    else
                                        startPt = new Point3D(intersectPoints.First().X, intersectPoints.First().Y, seg.Point1.Z);
                                }
                                else
                                    throw new NotSupportedException("No support for case where only 1 point is inside room and there are more than 1 intersection points with room edges");
                                break;
                            // Both ends inside yet crossing edges happens with concave rooms or
                            // tolerance hits; the segment is kept unclipped.
                            case 2:
                                // Segment is inside room -> shouldn't be here, but let it be
                                break;
                            default:
                                // Unreachable as a segment has two ends, but kept as a guard.
                                throw new InvalidOperationException($"Unexpected count of points inside room {nrOfInsidePts}");
                        }
                    }

                    return new RoomReferenceSegment
                    {
                        Diameter = pipeDiameter,
                        StartPoint = startPt,
                        EndPoint = endPt
                    };
                })
                .ToList();

            return roomReferencePaths;
        }
    }
}
