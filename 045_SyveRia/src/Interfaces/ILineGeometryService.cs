using MathNet.Spatial.Euclidean;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Offsets a point sideways from a flow direction.
    /// </summary>
    public interface ILineGeometryService
    {
        /// <summary>
        ///      Gets point (located in direction <paramref name="dir" />) from the <paramref name="pt" />'s right or
        ///      left side (<paramref name="isOnLeftSide" />) in the distance <paramref name="distance" />.
        /// </summary>
        /// <param name="pt">Source point.</param>
        /// <param name="dir">Flow direction.</param>
        /// <param name="isOnLeftSide">Will the point be left or right from the direction vector.</param>
        /// <param name="distance">Distance of the right or left point from the source point.</param>
        /// <returns>Result</returns>
        Point2D GetPointBesidesOf(Point2D pt, Vector2D dir, bool isOnLeftSide, double distance);
        /// <summary>
        ///      Gets point (located in direction <paramref name="dir" />) from the <paramref name="pt" />'s right or
        ///      left side (<paramref name="isOnLeftSide" />) in the distance <paramref name="distance" />.
        /// </summary>
        /// <param name="pt">Source point.</param>
        /// <param name="dir">Flow direction.</param>
        /// <param name="refDir">To which dir to calculate the flow.</param>
        /// <param name="isOnLeftSide">Will the point be left or right from the direction vector.</param>
        /// <param name="distance">Distance of the right or left point from the source point.</param>
        /// <returns></returns>
        Point3D GetPointBesidesOf(Point3D pt, UnitVector3D dir, UnitVector3D refDir, bool isOnLeftSide, double distance);
    }
}
