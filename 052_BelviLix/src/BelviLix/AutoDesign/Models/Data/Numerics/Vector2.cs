/*
 * Value type for 2D points and directions, with operator arithmetic, normalization and quarter
 * turns. Equality compares X and Y exactly, so values that differ only by rounding are unequal.
 * Use IsAlmostEqual from Vector2Extensions for a tolerant comparison. Only X and Y are serialized;
 * Length is computed.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;

namespace BelviLix.AutoDesign.Models.Data.Numerics
{
    /// <summary>
    /// A 2D point or direction in model units, compared by exact value.
    /// </summary>
    [DebuggerDisplay("({X}, {Y})")]
    [DataContract(Name = "Vector2", Namespace = "", IsReference = false)]
    public struct Vector2 : IVector2, IEquatable<Vector2>
    {
        public Vector2(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Sets both coordinates to one value, so new Vector2(2) is (2, 2).
        /// </summary>
        public Vector2(double value) : this(value, value)
        {
        }

        [DataMember(Name = "X", EmitDefaultValue = true, IsRequired = true)]
        public double X { get; set; }

        [DataMember(Name = "Y", EmitDefaultValue = true, IsRequired = true)]
        public double Y { get; set; }

        [IgnoreDataMember]
        public double Length => Math.Sqrt(X * X + Y * Y);

        public Vector2 Normalize() => Normalize(this);

        public static Vector2 Normalize(Vector2 v)
        {
            var len = v.Length;
            // A zero vector comes back unchanged, which avoids NaN. Otherwise each part is divided
            // by the length: (3, 4) has length 5 and becomes (0.6, 0.8).
            return len == 0 ? v : new Vector2(v.X / len, v.Y / len);
        }

        /// <summary>The direction turned a quarter clockwise.</summary>
        public Vector2 PerpendicularClockwise() => new Vector2(Y, -X);

        /// <summary>The direction turned a quarter counterclockwise.</summary>
        public Vector2 PerpendicularCounterClockwise() => new Vector2(-Y, X);

        public static Vector2 Sum(Vector2 a, Vector2 b) => a + b;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.X, -a.Y);
        public static Vector2 operator *(Vector2 a, double d) => new Vector2(a.X * d, a.Y * d);
        public static Vector2 operator *(double d, Vector2 a) => a * d;
        public static Vector2 operator /(Vector2 a, double d) => new Vector2(a.X / d, a.Y / d);
        /// <summary>
        /// Both == and != go through Equals, so they are exact as well.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) => a.Equals(b);
        public static bool operator !=(Vector2 a, Vector2 b) => !a.Equals(b);

        public bool Equals(Vector2 other) => X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is Vector2 v && Equals(v);
        /// <summary>
        /// Multiplies X's hash by 397 and XORs in Y's hash. It uses the same fields as Equals, so
        /// equal vectors hash alike. unchecked lets the product wrap instead of throwing.
        /// </summary>
        public override int GetHashCode() => unchecked((X.GetHashCode() * 397) ^ Y.GetHashCode());
        public override string ToString() => $"{X}, {Y}";
    }
}
