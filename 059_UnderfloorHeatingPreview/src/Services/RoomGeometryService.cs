/*
 * Answers geometric queries on a room outline. It finds the closest wall point with a direction
 * perpendicular to that wall, and says whether a second point lies left or right of that
 * perpendicular. It also gives the bounding box of the vertices. The side test builds on the
 * nearest-wall query for both points.
 */
using MathNet.Spatial.Euclidean;
using MoreLinq;
using UnderfloorHeating.Preview.Interfaces;
using System.Linq;
using MathNet.Spatial.Units;

namespace UnderfloorHeating.Preview.Services
{
    public class RoomGeometryService : IRoomGeometryService
    {
        /// <summary>
        /// Get the nearest polygon edge to the specified point, and rotate the direction of the edge by 90 degree.
        /// </summary>
        public (Point2D point, Vector2D direction) GetNearestPointAndDirectionFromWall(Polygon2D roomPolygon2D, Point2D point)
        {
            // Each edge contributes its closest point to the query; on ties the first edge wins,
            // and a polygon without edges makes First throw.
            var nearestLine = roomPolygon2D.Edges
                .Select(edge => (edge, point: edge.ClosestPointTo(point)))
                .MinBy(line => line.point.DistanceTo(point))
                .First();

            var wallPoint = nearestLine.point;
            var wallDirection = nearestLine.edge.Direction.Rotate(Angle.FromDegrees(90)); // To have 90 degree between wall and pipes segments

            return (wallPoint, wallDirection);
        }

        public Direction GetDirectionFromWallDirection(Polygon2D roomPolygon2D, Point2D basePointInRoom, Point2D anotherPointInRoom)
        {
            var (wallPoint, wallDirection) = GetNearestPointAndDirectionFromWall(roomPolygon2D, basePointInRoom);
            // The second point is also snapped to its nearest wall, so the side test compares wall
            // points rather than the raw room points.
            var lineAngled = (GetNearestPointAndDirectionFromWall(roomPolygon2D, anotherPointInRoom).point - wallPoint).Normalize();

            var angle = wallDirection.SignedAngleTo(lineAngled);

            // Angles below 180 degrees, e.g. 90, give Left; 180 and above, e.g. 270, give Right.
            if (angle.Degrees < 180)
            {
                return Direction.Left;
            }

            return Direction.Right;
        }

        public (Point2D minP, Point2D maxP) GetBoundingBox(Polygon2D roomPolygon2D, bool normalized = false)
        {
            var minX = roomPolygon2D.Vertices.MinBy(v => v.X).First().X;
            var maxX = roomPolygon2D.Vertices.MaxBy(v => v.X).First().X;
            var minY = roomPolygon2D.Vertices.MinBy(v => v.Y).First().Y;
            var maxY = roomPolygon2D.Vertices.MaxBy(v => v.Y).First().Y;


            if (normalized)
            {
                // Shifts the box to the origin, e.g. x 2..7 and y 1..4 become (0,0) to (5,3).
                maxX = maxX - minX;
                minX = 0;

                maxY = maxY - minY;
                minY = 0;
            }

            return (new Point2D(minX, minY), new Point2D(maxX, maxY));
        }
    }
}
