/*
 * Finds where a room meets external walls and where heating pipes enter and return along the
 * room's boundary. A private helper pairs each room edge with the first external-wall obstacle
 * whose outline, grown by 100, holds both ends of that edge. The wall queries and the builder of
 * points near external walls all start from that pairing. The enter and return methods take a pipe
 * route and find the room edge it crosses. They then place candidate return points one pipe
 * spacing either side of the entry along that edge, and keep only those that pass an
 * inside-the-room test. Rooms are looked up by name with First, so an unknown name throws.
 */
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Models;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Enums;
using ClipperLib;
using MoreLinq;
using UnderfloorHeating.BL.Interfaces;

namespace UnderfloorHeating.BL.Services
{
    public class UfhRoomManager : IUfhRoomManager
    {
        public UfhRoomManager()
        {
        }


        /// <summary>
        /// True as soon as any room edge is paired with an external wall by the helper below.
        /// </summary>
        public bool RoomHasExternalWalls(AutoRouterSpace space, string roomName)
        {
            return RoomEdgesWithExtWalls(space, roomName).Any();
        }


        /// <summary>
        /// Takes the thinner side of each matched wall as its width, so a wall of 5000 by 300
        /// counts as 300, and returns the largest. With no matched walls Max throws, so
        /// RoomHasExternalWalls can be checked first.
        /// </summary>
        public double GetMaxExternalWallWidth(AutoRouterSpace space, string roomName)
        {
            return RoomEdgesWithExtWalls(space, roomName)
                .Select(i => Math.Min(i.Item2.Size.X, i.Item2.Size.Y))
                .Max();
        }

        /// <summary>
        /// Returns each room edge that lies along an external wall, paired with that wall. Edges
        /// with no such wall are dropped.
        /// </summary>
        private List<(LineSegment2D, Obstacle)> RoomEdgesWithExtWalls(AutoRouterSpace space, string roomName)
        {
            var room = space.Rooms.First(r => r.Name == roomName);

            /* Find room edges that overlaps with external walls */
            List<Obstacle> extWalls = space.Obstacles
                .Where(o => o.Type == ObstacleType.ExternalWall)
                .ToList();

            var matchingEdgesWithWalls = room.Area.Edges
                .Select(e =>
                {
                    var wall = extWalls
                        .FirstOrDefault(w =>
                        {
                            // Growing the wall outline by 100 lets an edge that runs along the
                            // wall's face, and not strictly inside it, still match. Both edge ends
                            // must fall inside.
                            var wallRect = w.GetOffsetPolygon2D(100);

                            return wallRect.EnclosesPoint(e.StartPoint) &&
                                   wallRect.EnclosesPoint(e.EndPoint);
                        });

                    return(edge: e, extWall: wall);
                })
                .Where(i => i.extWall != null)
                .ToList();

            return matchingEdgesWithWalls;
        }

        /// <summary>
        /// The first path point is taken as the supply entry, and the segment runs back to it from
        /// the second point. ElementAt(1) throws when the path has fewer than two points.
        /// </summary>
        public List<Point2D> GetRoomReturnPoints(AutoRouterRoom room, double distanceBetweenPipes, List<Point2D> path)
        {
            var supplyEnterPoint = path.First();

            var firstPathSegment = new LineSegment2D(
                path.ElementAt(1),
                supplyEnterPoint);

            // Only edges within two pipe spacings of the entry are tested, to keep the
            // intersection loop short. First throws if none of them crosses the first path segment
            // within the 10 degree tolerance.
            var roomEdgeInfo = room.Area.Edges.
                Where(e => e.ClosestPointTo(supplyEnterPoint).DistanceTo(supplyEnterPoint) < (distanceBetweenPipes * 2)) //Reduce the edge count to speed up the 'TryIntersect' loop:
                .Select(e =>
                {
                    var intersects = e.TryIntersect(firstPathSegment, out Point2D intPt, Angle.FromDegrees(10));
                    return (intersects, edge: e);
                })
                .Where(r => r.intersects == true)
                .First();


            

            // Example: a spacing of 150, an entry at (0,0) and an edge along +X give candidates
            // (150,0) and (-150,0). Each candidate is kept only if the point 100 away from it,
            // along the edge direction turned 90 degrees, lies inside the room.
            var returnPoints = new double[] { distanceBetweenPipes, -distanceBetweenPipes }.
             Select(dist => supplyEnterPoint + (roomEdgeInfo.edge.Direction * dist))

             //Choose the returnPoints in the same направлениe as the distance between the two pipes:
             .Where(pt =>
             {
                 var ptTest = pt + (roomEdgeInfo.edge.Direction.Rotate(Angle.FromDegrees(90)) * 100);
                 return room.Area.EnclosesPoint(ptTest);
             })
             .ToList();



            return returnPoints;
        }


        /// <summary>
        /// Unlike GetRoomReturnPoints, this takes a 3D route running from outside into the room and
        /// finds the entry itself. Return points keep the entry's Z.
        /// </summary>
        public (Point3D roomEnterFeedingPipeSupply, List<Point3D> roomReturnPoints) 
            GetRoomEnterAndReturnPoints(
            AutoRouterSpace space,
            string roomName,
            double distanceBetweenPipes,
            List<Point3D> feedingPipeRouteSupply)
        {
            var room = space.Rooms.First(r => r.Name == roomName);

            var feedingSupplyGoesInsideRoom = feedingPipeRouteSupply.Any(pt => room.Area.EnclosesPoint(new Point2D(pt.X, pt.Y)));
            var feedingSupplyStartsOutsideRoom = feedingPipeRouteSupply.Any(pt => !room.Area.EnclosesPoint(new Point2D(pt.X, pt.Y)));


            // An empty route leaves both flags false, so it also ends up here.
            if (feedingPipeRouteSupply.Any() == false ||
                !feedingSupplyGoesInsideRoom || 
                !feedingSupplyStartsOutsideRoom)
            {
                throw new ArgumentException("Feeding pipe (supply): invalid route - empty or there should be points inside and outside the room area");            
            }

            // Walks consecutive route points and skips pairs closer than 1 in plan, such as purely
            // vertical rises. It takes the first segment that crosses from outside to inside, or
            // that starts within 10 of any room edge. First throws if no segment qualifies.
            var nearestSegment = feedingPipeRouteSupply            
                .Pairwise((p1, p2) => new { P1 = p1, P2 = p2 })
                .Where(l => new Point2D(l.P1.X, l.P1.Y).DistanceTo(new Point2D(l.P2.X, l.P2.Y)) > 1)
                .Select(l => (segment2D: new LineSegment2D(new Point2D(l.P1.X, l.P1.Y), new Point2D(l.P2.X, l.P2.Y)),
                            segment3D: new LineSegment3D(l.P1, l.P2)))
                .Where(seg =>
                {
                    /* If segment intersects the room edge (pipe goes from outside the rooma area inside the room area)
                     */

                    return (room.Area.EnclosesPoint(seg.segment2D.StartPoint) == false &&
                           room.Area.EnclosesPoint(seg.segment2D.EndPoint) == true)
                           ||
                           // segment starts inside but doesn't have an intersection with the room area edge (start point is close to the edge) then it's the room enter point
                           (room.Area.Edges.Any(e => e.ClosestPointTo(seg.segment2D.StartPoint).DistanceTo(seg.segment2D.StartPoint) < 10));
                }
                ).First();

            // The entry is where an edge crosses that segment, using the Z of the segment's start.
            // If no edge crosses, the fallback uses the segment's start and the edge nearest to
            // it.
            var roomEdgeInfo = room.Area.Edges
                .Select(e =>
                {
                    var intersects = e.TryIntersect(nearestSegment.segment2D, out Point2D intPt, Angle.FromDegrees(10));
                    return (intersects, roomEnterPoint: new Point3D(intPt.X, intPt.Y, nearestSegment.segment3D.StartPoint.Z), edge: e);
                })
                .Where(r => r.intersects == true)
                // A segment that starts close to an edge without crossing one enters the room at its start point.
                .DefaultIfEmpty((intersects: true, roomEnterPoint: nearestSegment.segment3D.StartPoint,
                    edge: room.Area.Edges.OrderBy(e => e.ClosestPointTo(nearestSegment.segment2D.StartPoint).DistanceTo(nearestSegment.segment2D.StartPoint)).First()))
                .First();

            var roomEnterPointSupply = roomEdgeInfo.roomEnterPoint;

            var roomReturnPoints = new double[] { distanceBetweenPipes, -distanceBetweenPipes }.
                Select(dist => new Point2D(roomEnterPointSupply.X, roomEnterPointSupply.Y) + (roomEdgeInfo.edge.Direction * dist))

                //Choose the returnPoints in the same направлениe as the distance between the two pipes:
                .Where(pt =>
                {
                    // A candidate more than 1 from the edge segment lies past its end, so return
                    // points that would fall off a short edge are dropped. The list can therefore
                    // hold zero, one or two points.
                    var ptBoundaryProjection = roomEdgeInfo.edge.ClosestPointTo(pt);
                    bool pointIsOnTheBoundary = ptBoundaryProjection.DistanceTo(pt) < 1;

                    var ptTest = pt + (roomEdgeInfo.edge.Direction.Rotate(Angle.FromDegrees(90)) * 100);
                    bool correctDirection = room.Area.EnclosesPoint(ptTest);

                    return pointIsOnTheBoundary && correctDirection;
                    
                })
                .Select(pt2D => new Point3D(pt2D.X, pt2D.Y, roomEnterPointSupply.Z))
                .ToList();

            // The tuple names here differ from the declared ones, and callers see the declared
            // names.
            return (roomEnterPointBoundarySupply: roomEnterPointSupply, roomReturnPoints: roomReturnPoints);




        }




        /// <summary>
        /// Builds, for each room edge along an external wall, a two-point line set back from the
        /// wall at the given height, in the converter's cell-midpoint coordinates.
        /// </summary>
        public List<List<Point3D>> GetRoomPointsNearExternalWalls(
            AutoRouterSpace space,
            string roomName, 
            double maxExternalWallDepth,
            double distanceFromWallEdge,
            IAbsolutePointToAbsoluteCellMidPointConverter pointConverter,
            double height)
        {
            var room = space.Rooms.First(r => r.Name == roomName);

            /* Create a polygon area based on distance between outter walls of the room and the extended inner room area */
            var resPaths = Clipper.OffsetPolygons(new List<List<IntPoint>>
                {
                    room.Area.Vertices.Select(pt => new IntPoint((int)Math.Round(pt.X, 0), (int)Math.Round(pt.Y, 0))).ToList()
                },
                // Multiply by -1: In ClipperLib.dll, a negative delta means to move the polygon inwards, 
                // and a positive delta moves it outwards, 
                // or at least in Microsoft Paint coordinates where the origin is located in the top left corner.
                -(maxExternalWallDepth + distanceFromWallEdge));


            // Clipper works on integer points, so vertices are rounded first. With a depth of 300
            // and a distance of 50, the outline moves 350 inward. Only the first resulting polygon
            // is used, and First throws if the inset leaves none.
            var roomOffsettedArea = new Polygon2D(resPaths.First().Select(pt => new Point2D(pt.X, pt.Y)));


            var matchingEdgesWithWalls = RoomEdgesWithExtWalls(space, roomName);

            var result = matchingEdgesWithWalls
                .Select(l =>
                {
                    
                    return new Point2D[] { l.Item1.StartPoint, l.Item1.EndPoint }
                        .Select(pt => {
                            // Each end of a wall edge is snapped to the nearest point on the inset
                            // outline's boundary.
                            return roomOffsettedArea.ToPolyLine2D().ClosestPointTo(pt);
                        })
                        .Select(pt => new Point3D(pt.X, pt.Y, height))
                        .ToList();
                })
                .ToList()
                .Select(line =>
                {
                    return line
                        // Map the outer space-based coordinates to manager-based coordinates for proper visualization:
                        .Select(pt => pointConverter.ConvertToEquivalentCellMidPoint3(pt.ToPoint3()).ToPoint3D()).ToList();


                })
                .ToList();



            return result;
        }



    }
}
