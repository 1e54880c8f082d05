namespace SyveRia.Services
{
    using SyveRia.Interfaces;
    using MathNet.Spatial.Euclidean;
    using MathNet.Spatial.Units;

    /// <summary>
    /// LineGeometryService: Line/Vector calculations
    /// </summary>
    public class LineGeometryService : ILineGeometryService
    {
        /// <summary>
        /// Returns a point beside the given pt, with the direction vector, left or right to the given direction vector
        /// </summary>
        /// <param name="pt">Start point</param>
        /// <param name="dir">Vector where the point is placed</param>
        /// <param name="isOnLeftSide">True if point on the left side right otherwise</param>
        /// <param name="dist">Distance</param>
        /// <returns>Returns the point beside pt</returns>
        public Point2D GetPointBesidesOf(Point2D pt, Vector2D dir, bool isOnLeftSide, double distance)
        {
            // Rotating dir by +90 degrees gives the left side. The offset equals distance only
            // when dir has unit length.
            return pt + dir.Rotate(Angle.FromDegrees(isOnLeftSide ? 90 : -90)) * distance;
        }

        /// <summary>
        /// Returns a point beside the given pt, with perpendicular normal of 2 vectors, left or right to the given direction vector
        /// </summary>
        /// <param name="pt">Start point</param>
        /// <param name="dir">Vector where the point is placed</param>
        /// <param name="refDir">Reference vector to calculate the perpendicular normal of the dir vec</param>
        /// <param name="isOnLeftSide">True if point on the left side right otherwise</param>
        /// <param name="dist">Distance</param>
        public Point3D GetPointBesidesOf(Point3D pt, UnitVector3D dir, UnitVector3D refDir, bool isOnLeftSide, double distance)
        {
            // The side normal is dir × refDir. Left uses its negation, so left and right depend on
            // refDir as well as dir.
            var perpendicularNormalDir = dir.CrossProduct(refDir);
            var normalizedDir = isOnLeftSide ? perpendicularNormalDir.Negate() : perpendicularNormalDir;
            return pt + normalizedDir.ScaleBy(distance);
        }
    }
}
