using System;
using MathNet.Spatial.Euclidean;
using SyveRia.Models.Geometry;

namespace SyveRia.Extensions
{
    /// <summary>
    /// Conversions between the router's generic points and MathNet points.
    /// </summary>
    public static class PointExtensions
    {
        public static Point3D ToPoint3D(this Point3<double> point) => new Point3D(point.X, point.Y, point.Z);

        public static Point3D ToPoint3D(this Point3<int> point) => new Point3D(point.X, point.Y, point.Z);

        public static Point3<double> ToPoint3Double(this Point3<int> point) => new Point3<double>(point.X, point.Y, point.Z);

        /// <summary>Drops Z and rounds to whole units.</summary>
        public static Point2<int> ToPoint2Int(this Point3<double> point) => new Point2<int>((int)Math.Round(point.X), (int)Math.Round(point.Y));

        public static Point3<double> ToPoint3(this Point3D point) => new Point3<double>(point.X, point.Y, point.Z);

        /// <summary>Rounds to whole units.</summary>
        public static Point3<int> ToPoint3Int(this Point3D point) => new Point3<int>((int)Math.Round(point.X), (int)Math.Round(point.Y), (int)Math.Round(point.Z));

        /// <summary>Rounds to whole units.</summary>
        public static Point3<int> ToPoint3Int(this Point3<double> point) => new Point3<int>((int)Math.Round(point.X), (int)Math.Round(point.Y), (int)Math.Round(point.Z));

        public static Point2D ToPoint2D(this Point3D point) => new Point2D(point.X, point.Y);

        /// <summary>Drops Z and cuts to whole units.</summary>
        public static Int2 ToInt2(this Point3D point) => new Int2((int)point.X, (int)point.Y);

        public static Point3D Move(this Point3D point, Vector3D offset) => point + offset;
    }
}
