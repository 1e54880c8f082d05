using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using SyveRia.Enums;
using SyveRia.Interfaces;
using MoreLinq.Extensions;
using System;
using System.Linq;

namespace SyveRia.Services
{
    public class RoomGeometryService : IRoomGeometryService
    {
        /// <summary>
        /// Depending on wall direction is not 100% reliable because direction is always counter clockwise, so when going from left to right at the lower horizontal wall
        /// the direction is NOT the one we would expect (farter away from the room) but rather into the room. So we have to pass the direction, tell me if it is left or right,
        /// and then if the perpendicular to the direction is towards or away from the point we can decide whether to use it or it's opposite.
        /// </summary>
        public (Point2D, Vector2D) GetNearestPointAndDirectionFromWall(Polygon2D roomPolygon2D, Point2D point)
        {
            // The edge whose closest point is nearest wins, and on ties MinBy and First keep the
            // first edge.
            var nearestWallLineAndPoint = roomPolygon2D.Edges
                .Select(edge => (edge, edge.ClosestPointTo(point)))
                .MinBy(line => line.Item2.DistanceTo(point)).First();
            var nearestPoint = nearestWallLineAndPoint.Item2;

            // The edge direction turned by 90 degrees, which points in or out of the room
            // depending on the edge's winding, not on where the point lies.
            var wallNormal = nearestWallLineAndPoint.edge.Direction.Rotate(Angle.FromDegrees(90));

            return (nearestPoint, wallNormal);
        }

        public Direction GetDirectionFromWallDirection(Polygon2D roomPolygon2D, Point2D basePointInRoom, Point2D anotherPointInRoom)
        {
            var wall1 = GetNearestPointAndDirectionFromWall(roomPolygon2D, basePointInRoom);
            var wall1Point = wall1.Item1;
            var wall1Direction = wall1.Item2;

            var wallPoint2 = GetNearestPointAndDirectionFromWall(roomPolygon2D, anotherPointInRoom);
            // A direction along the walls from the first wall point to the second one.
            var dir = (wallPoint2.Item1 - wall1Point).Normalize();

            // An unsigned angle from 0 to 360 is measured here, so anything under 180 counts as
            // left and anything from 180 on as right.
            return wall1Direction.SignedAngleTo(dir, false, false).Degrees < 180 ? Direction.Left : Direction.Right;
        }

        public (Point2D Min, Point2D Max) GetBoundingBox(Polygon2D roomPolygon2D, bool normalized = false)
        {
            var minX = roomPolygon2D.Vertices.MinBy(v => v.X).First().X;
            var maxX = roomPolygon2D.Vertices.MaxBy(v => v.X).First().X;
            var minY = roomPolygon2D.Vertices.MinBy(v => v.Y).First().Y;
            var maxY = roomPolygon2D.Vertices.MaxBy(v => v.Y).First().Y;

            // Moves the box to start at the origin and keeps its width and height.
            if (normalized)
            {
                maxX -= minX;
                minX = 0;
                maxY -= minY;
                minY = 0;
            }

            return (new Point2D(minX, minY), new Point2D(maxX, maxY));
        }
    }
}
