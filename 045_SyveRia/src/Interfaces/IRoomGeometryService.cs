using SyveRia.Enums;
using MathNet.Spatial.Euclidean;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Wall and bounding box geometry of a room polygon.
    /// </summary>
    public interface IRoomGeometryService
    {
        /// <summary>
        ///     Gets nearest point to wall of room from point along with wall direction.
        /// </summary>
        /// <param name="roomPolygon2D">Room polygon.</param>
        /// <param name="point">Point to be checked.</param>
        /// <returns>Nearest point on wall and wall direction.</returns>
        (Point2D nearestPointOnWall, Vector2D wallDir) GetNearestPointAndDirectionFromWall(Polygon2D roomPolygon2D, Point2D point);

        /// <summary>
        /// Gets direction by comparing points <param name="basePointInRoom"></param> to <param name="anotherPointInRoom"></param> in <param name="roomPolygon2D"></param>.
        /// </summary>
        /// <param name="roomPolygon2D">Room polygon.</param>
        /// <param name="basePointInRoom">Reference point in the polygon.</param>
        /// <param name="anotherPointInRoom">Flow-Direction point in the polygon.</param>
        /// <returns>Direction.</returns>
        Direction GetDirectionFromWallDirection(Polygon2D roomPolygon2D, Point2D basePointInRoom, Point2D anotherPointInRoom);

        /// <summary>
        /// Gets bounding box for the room.
        /// </summary>
        /// <param name="roomPolygon2D">polygon</param>
        /// <param name="normalized">normalized.</param>
        /// <returns></returns>
        (Point2D Min, Point2D Max) GetBoundingBox(Polygon2D roomPolygon2D, bool closestToZero = false);
    }
}
