/*
 * Copies the X, Y and Z of any IVector3 into Vector3 or Vector2 structs. Callers that hold only
 * the interface can then use the operators, Length and Normalize of those structs.
 */
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;

namespace BelviLix.AutoDesign.Models.Extensions
{
    /// <summary>
    /// Conversions and arithmetic on any 3D vector; every result is a new vector.
    /// </summary>
    public static class Vector3Extensions
    {
        public static Vector3 ToVector3(this IVector3 v) => new Vector3(v.X, v.Y, v.Z);

        /// <summary>
        /// Drops Z.
        /// </summary>
        public static Vector2 To2D(this IVector3 v) => new Vector2(v.X, v.Y);

        /// <summary>
        /// Same as To2D: Z is discarded, so (1, 2, 5) becomes (1, 2).
        /// </summary>
        public static Vector2 ToVector2(this IVector3 v) => v.To2D();

        public static Vector3 Subtract(this IVector3 a, IVector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Vector3 Multiply(this IVector3 v, double d) => new Vector3(v.X * d, v.Y * d, v.Z * d);

        /// <summary>
        /// Dividing by 0 gives infinite or NaN components, because double arithmetic does not
        /// throw.
        /// </summary>
        public static Vector3 Divide(this IVector3 v, double d) => new Vector3(v.X / d, v.Y / d, v.Z / d);

        public static Vector3 UnitVector(this IVector3 v) => Vector3.Normalize(v.ToVector3());

        public static Vector3 Add(this IVector3 a, IVector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        /// <summary>
        /// Straight-line distance from the Length method of the difference, so (0, 0, 0) to (1, 2,
        /// 2) is 3.
        /// </summary>
        public static double Distance(this IVector3 a, IVector3 b) => a.Subtract(b).Length();
    }
}
