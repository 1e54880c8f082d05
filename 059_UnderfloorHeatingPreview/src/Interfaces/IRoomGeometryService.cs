using MathNet.Spatial.Euclidean;
using UnderfloorHeating.Preview.Services;

namespace UnderfloorHeating.Preview.Interfaces
{
    /// <summary>
    /// Geometry queries on the room outline that the preview uses to place and orient pipe routes.
    /// </summary>
    public interface IRoomGeometryService
    {
        /// <summary>
        /// Fala szakasz legközelbi pontja a ponthoz.
        /// Visszatérési értéke a legközelbbi pont és az irányvektor.    
        /// </summary>
        /// <param name="point">Vizsgálandó pont</param>
        /// <returns>(legközelebbi pont, irányvektor)</returns>
        (Point2D point, Vector2D direction) GetNearestPointAndDirectionFromWall(Polygon2D roomPolygon2D, Point2D point);
        /// <summary>
        /// Reports which side of the nearest wall the second point falls on, as seen from the base
        /// point.
        /// </summary>
        Direction GetDirectionFromWallDirection(Polygon2D roomPolygon2D, Point2D basePointInRoom, Point2D anotherPointInRoom);
        (Point2D minP, Point2D maxP) GetBoundingBox(Polygon2D roomPolygon2D, bool normalized = false);
    }
}
