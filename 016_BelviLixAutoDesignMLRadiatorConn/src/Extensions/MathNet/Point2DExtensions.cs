/*
 * Adds vector-style arithmetic to MathNet Point2D, treating a point as a vector from the origin:
 * length, unit scaling, translation, midpoint, zero test, 3D lifting and tolerant equality.
 */
using MathNet.Numerics;
using MathNet.Spatial.Euclidean;
using System;

namespace BelviLix.AutoDesign.ML.RadiatorConnections.Score.Extensions.MathNet
{
    public static class Point2DExtensions
    {
        /// <summary>
        /// Divides both coordinates by the length, so (3, 4) with length 5 becomes (0.6, 0.8); a
        /// zero-length point is returned unchanged to avoid dividing by zero.
        /// </summary>
        public static Point2D Normalize(this Point2D point)
        {
            var length = Length(point);
            if (length == 0)
                return point;

            return new Point2D(point.X / length, point.Y / length);
        }

        public static Point2D Move(this Point2D point, Vector2D dir)
        {
            var vector = point.ToVector2D().Add(dir);
            return new Point2D(vector.X, vector.Y);
        }

        public static Point2D MidPoint(this Point2D point, Point2D other)
        {
            return new Point2D((point.X + other.X) / 2, (point.Y + other.Y) / 2);
        }

        public static double Length(this Point2D point)
        {
            return Math.Sqrt((point.X * point.X) + (point.Y * point.Y));
        }

        public static bool IsZero(this Point2D point)
        {
            return point.X == 0 && point.Y == 0;
        }

        /// <summary>
        /// The Z value defaults to 0.0, placing the point on the XY plane.
        /// </summary>
        public static Point3D ToPoint3D(this Point2D point, double z = 0.0)
        {
            return new Point3D(point.X, point.Y, z);
        }

        /// <summary>
        /// Compares each coordinate on its own against an absolute tolerance, 0.001 by default, so
        /// (1.0, 2.0) equals (1.0005, 2.0) but not (1.002, 2.0).
        /// </summary>
        public static bool AlmostEqual(this Point2D point, Point2D other, double maxAbsError = 0.001)
        {
            return Precision.AlmostEqual(point.X, other.X, maxAbsError) &&
                   Precision.AlmostEqual(point.Y, other.Y, maxAbsError);
        }
    }
}
