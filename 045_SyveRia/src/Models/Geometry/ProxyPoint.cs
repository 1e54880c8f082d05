using System;
using System.Diagnostics;
using MathNet.Numerics;
using SyveRia.Extensions;
using MathNet.Spatial.Euclidean;

namespace SyveRia.Models.Geometry
{
    /// <summary>
    /// A point that can be a 3D point or a 2D point. It has conversion methods to 
    /// <see cref="Point3D"/> and <see cref="Point2D"/>, and equality checks for these types.
    /// </summary>
    [DebuggerDisplay("({" + nameof(Point) + "." + nameof(Point.X) + "}, {" + nameof(Point) + "." + nameof(Point.Y) + "}, {" + nameof(Point) + "." + nameof(Point.Z) + "})")]
    public class ProxyPoint : IEquatable<ProxyPoint>, IEquatable<Int2>, IEquatable<Point2D>, IEquatable<Point3D>
    {
        /// <inheritdoc cref="ProxyPoint"/>
        public ProxyPoint(Point3D pt) { Point = pt; }
        /// <inheritdoc cref="ProxyPoint"/>
        public ProxyPoint(Point3<double> pt) => Point = pt.ToPoint3D();
        /// <inheritdoc cref="ProxyPoint"/>
        public ProxyPoint(Int2 pt) => Point = pt.ToPoint2D().ToPoint3D(0);

        #region Point

        /// <summary>
        /// The point.
        /// </summary>
        public Point3D Point { get; }

        #endregion

        #region Point3D

        /// <summary>
        /// The <see cref="Point"/>.
        /// </summary>
        public Point3D Point3D => Point;

        #endregion

        #region Point2D

        /// <summary>
        /// The <see cref="Point"/> as a 2D-point (ignoring the z-coordinate).
        /// </summary>
        public Point2D Point2D => _point2D ?? (_point2D = Point.ToPoint2D()).Value;

        #endregion

        #region Int2

        /// <summary>
        /// The <see cref="Point"/> as an <see cref="Int2"/> (ignoring the z-coordinate).
        /// </summary>
        public Int2 Int2 => _int2 ?? (_int2 = Point.ToInt2());

        #endregion

        #region _int2

        /// <summary>
        /// Lazily filled by the Int2 property on first access; null until then.
        /// </summary>
        private Int2 _int2;

        #endregion

        #region _point2D

        /// <summary>
        /// Nullable so "not yet computed" can be told apart from a real origin point.
        /// </summary>
        private Point2D? _point2D;

        #endregion


        /// <inheritdoc />
        public bool Equals(Int2 other) => !(other == null) && Int2.Equals(other);
        /// <inheritdoc />
        public bool Equals(Point2D other) => Point.X.AlmostEqual(other.X) && Point.Y.AlmostEqual(other.Y);
        /// <inheritdoc />
        public bool Equals(Point3D other) => Point.X.AlmostEqual(other.X) && Point.Y.AlmostEqual(other.Y) && Point.Z.AlmostEqual(other.Z);
        /// <inheritdoc />
        public bool Equals(ProxyPoint other)
        {
            // Only the 3D coordinates are compared, with AlmostEqual tolerance on each axis.
            if (other is null) return false;
            return Equals(other.Point);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // Int2 and Point2D comparisons ignore Z, so a point at Z=5 equals its 2D projection
            // here.
            if(obj is Int2 i2) return Equals(i2);
            if(obj is Point2D pt2D) return Equals(pt2D);
            if(obj is Point3D pt3D) return Equals(pt3D);
            // A ProxyPoint passed as object is not matched above and so falls back to reference
            // equality.
            return base.Equals(obj);
        }

        /// <inheritdoc />
        // Equality is tolerance-based and may ignore Z, so no coordinate-derived hash stays consistent with it.
        public override int GetHashCode() { return 0; }
    }
}
