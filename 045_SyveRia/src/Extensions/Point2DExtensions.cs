using MathNet.Spatial.Euclidean;
using SyveRia.Models.Geometry;
using SyveRia.Utils.MathNet;

namespace SyveRia.Extensions
{
    /// <summary>
    /// Conversions of 2D points.
    /// </summary>
    public static class Point2DExtensions
    {
        public static Point2D ToPoint2D(this Point2<int> point) => new Point2D(point.X, point.Y);

        public static Point2D ToPoint2D(this Point2<double> point) => new Point2D(point.X, point.Y);

        public static Point3D ToPoint3D(this Point2D point, double z = 0) => new Point3D(point.X, point.Y, z);

        public static Point2D Move(this Point2D point, Vector2D offset) => point + offset;

        public static Point2D MidPoint(this Point2D point, Point2D other) => Point2D.MidPoint(point, other);

        /// <summary>True when the points lie within the tolerance of each other.</summary>
        public static bool AlmostEqual(this Point2D point, Point2D other, double tolerance) => point.DistanceTo(other) <= tolerance;

        /// <summary>The distance from the point to the segment; closestPoint gets the segment's nearest point.</summary>
        public static double GetDistance(this Point2D point, LineSegment2D segment, ref Point2D? closestPoint) =>
            GeometryHelpers.GetDistance(point, segment, out closestPoint);

        /// <summary>Cuts to whole units.</summary>
        public static Int2 ToInt2(this Point2D point) => new Int2((int)point.X, (int)point.Y);
    }
}
