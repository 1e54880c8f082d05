using MathNet.Spatial.Euclidean;
using SyveRia.Models.Geometry;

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

        /// <summary>Cuts to whole units.</summary>
        public static Int2 ToInt2(this Point2D point) => new Int2((int)point.X, (int)point.Y);
    }
}
