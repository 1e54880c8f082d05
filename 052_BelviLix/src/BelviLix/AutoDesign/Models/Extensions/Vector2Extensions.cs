/*
 * Lets code work on interface-typed vectors. Each method reads only the X and Y of its operands,
 * so any IVector2 implementation will do. Line2 and LineSegment2 rely on ToVector2, DotProduct and
 * DistanceTo from here.
 */
using System;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;

namespace BelviLix.AutoDesign.Models.Extensions
{
    /// <summary>
    /// Vector arithmetic on any 2D vector; every result is a new Vector2.
    /// </summary>
    public static class Vector2Extensions
    {
        public static Vector2 ToVector2(this IVector2 v) => new Vector2(v.X, v.Y);

        public static double Length(this IVector2 v) => Math.Sqrt(v.X * v.X + v.Y * v.Y);

        public static Vector2 Add(this IVector2 a, IVector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);

        public static Vector2 Subtract(this IVector2 a, IVector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);

        public static Vector2 Multiply(this IVector2 v, double d) => new Vector2(v.X * d, v.Y * d);

        public static double DotProduct(this IVector2 a, IVector2 b) => a.X * b.X + a.Y * b.Y;

        /// <summary>
        /// Takes the Length property of the difference, so (0, 0) to (3, 4) is 5.
        /// </summary>
        public static double DistanceTo(this IVector2 a, IVector2 b) => a.Subtract(b).Length;

        /// <summary>The vector at the given height.</summary>
        public static Vector3 To3D(this IVector2 v, double z = 0) => new Vector3(v.X, v.Y, z);

        /// <summary>
        /// Copies the vector first and then normalizes it, so a zero vector stays zero.
        /// </summary>
        public static Vector2 UnitVector(this IVector2 v) => Vector2.Normalize(v.ToVector2());

        public static bool IsAlmostEqual(this IVector2 a, IVector2 b, double tolerance = 0.000001)
        {
            // Each coordinate must pass the same tolerance test on its own, and any single
            // coordinate that fails makes the result false.
            return a.X.IsAlmostEqual(b.X, tolerance) && a.Y.IsAlmostEqual(b.Y, tolerance);
        }

        /// <summary>
        /// Direction angle from the positive X axis, counterclockwise, in -180..180 degrees.
        /// </summary>
        public static Angle AngleInDegrees(this IVector2 v) => new Angle(Math.Atan2(v.Y, v.X) * 180 / Math.PI, AngleUnits.Degrees);
    }
}
