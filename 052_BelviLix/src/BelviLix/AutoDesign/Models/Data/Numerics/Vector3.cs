/*
 * Value type for 3D points and directions that mirrors Vector2: operators, normalization and exact
 * per-component equality. Here Length is a method, not a property. Static Add and Subtract sit
 * beside the operators and an instance Add. Every one of them returns a new value and leaves its
 * operands unchanged.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;

namespace BelviLix.AutoDesign.Models.Data.Numerics
{
    /// <summary>
    /// A 3D point or direction in model units, compared by exact value.
    /// </summary>
    [DebuggerDisplay("({X}, {Y}, {Z})")]
    [DataContract(Name = "Vector3", Namespace = "", IsReference = false)]
    public struct Vector3 : IVector3, IEquatable<Vector3>
    {
        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Fills all three coordinates with one value, so new Vector3(1) is (1, 1, 1).
        /// </summary>
        public Vector3(double value) : this(value, value, value)
        {
        }

        [DataMember(Name = "X", EmitDefaultValue = true, IsRequired = true)]
        public double X { get; set; }

        [DataMember(Name = "Y", EmitDefaultValue = true, IsRequired = true)]
        public double Y { get; set; }

        [DataMember(Name = "Z", EmitDefaultValue = true, IsRequired = true)]
        public double Z { get; set; }

        public double Length() => Math.Sqrt(X * X + Y * Y + Z * Z);

        public static Vector3 Subtract(Vector3 a, Vector3 b) => a - b;

        public static Vector3 Add(Vector3 a, Vector3 b) => a + b;

        public Vector3 Add(Vector3 b) => this + b;

        public static Vector3 Normalize(Vector3 v)
        {
            var len = v.Length();
            // A zero vector is returned as is to avoid dividing by zero. Otherwise each part is
            // divided by the length: (0, 3, 4) becomes (0, 0.6, 0.8).
            return len == 0 ? v : v / len;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.X, -a.Y, -a.Z);
        public static Vector3 operator *(Vector3 a, double d) => new Vector3(a.X * d, a.Y * d, a.Z * d);
        public static Vector3 operator *(double d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, double d) => new Vector3(a.X / d, a.Y / d, a.Z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);
        public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);

        /// <summary>
        /// Exact comparison of all three doubles; == and != route through here.
        /// </summary>
        public bool Equals(Vector3 other) => X == other.X && Y == other.Y && Z == other.Z;
        public override bool Equals(object obj) => obj is Vector3 v && Equals(v);
        /// <summary>
        /// Folds X, then Y, then Z with multiplier 397 over the same fields Equals compares, so
        /// equal vectors hash alike. unchecked makes overflow wrap.
        /// </summary>
        public override int GetHashCode() => unchecked((((X.GetHashCode() * 397) ^ Y.GetHashCode()) * 397) ^ Z.GetHashCode());
        public override string ToString() => $"{X}, {Y}, {Z}";
    }
}
