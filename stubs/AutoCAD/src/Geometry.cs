// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry namespace: points, vectors, matrices and lines in 2D/3D.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public sealed class Tolerance
    {
        public Tolerance(double equalVector, double equalPoint) { EqualVector = equalVector; EqualPoint = equalPoint; }
        public double EqualVector { get; }
        public double EqualPoint { get; }
        public static Tolerance Global { get; set; } = new Tolerance(1e-12, 1e-10);
    }

    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public static Point2d Origin => new Point2d(0, 0);
        public double DistanceTo(Point2d p) => (p - this).Length;
        public Vector2d GetVectorTo(Point2d p) => p - this;
        public Point2d Add(Vector2d v) => this + v;
        public Point2d Subtract(Vector2d v) => this - v;
        public bool IsEqualTo(Point2d p) => IsEqualTo(p, Tolerance.Global);
        public bool IsEqualTo(Point2d p, Tolerance t) => DistanceTo(p) <= t.EqualPoint;
        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);
        public static Point2d operator -(Point2d p, Vector2d v) => new Point2d(p.X - v.X, p.Y - v.Y);
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static bool operator ==(Point2d a, Point2d b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Point2d a, Point2d b) => !(a == b);
        public override bool Equals(object obj) => obj is Point2d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 31);
        public override string ToString() => "(" + Num.F(X) + "," + Num.F(Y) + ")";
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public static Vector2d XAxis => new Vector2d(1, 0);
        public static Vector2d YAxis => new Vector2d(0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y);
        public double Angle => Num.Angle(Math.Atan2(Y, X));
        public Vector2d GetNormal() { var l = Length; return l == 0 ? this : new Vector2d(X / l, Y / l); }
        public Vector2d RotateBy(double angle) => new Vector2d(X * Math.Cos(angle) - Y * Math.Sin(angle), X * Math.Sin(angle) + Y * Math.Cos(angle));
        public double GetAngleTo(Vector2d v) => Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(v) / (Length * v.Length))));
        public double DotProduct(Vector2d v) => X * v.X + Y * v.Y;
        public Vector2d MultiplyBy(double d) => new Vector2d(X * d, Y * d);
        public static Vector2d operator *(Vector2d v, double d) => v.MultiplyBy(d);
        public static Vector2d operator *(double d, Vector2d v) => v.MultiplyBy(d);
        public static Vector2d operator +(Vector2d a, Vector2d b) => new Vector2d(a.X + b.X, a.Y + b.Y);
        public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static Vector2d operator -(Vector2d a) => new Vector2d(-a.X, -a.Y);
        public static bool operator ==(Vector2d a, Vector2d b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Vector2d a, Vector2d b) => !(a == b);
        public override bool Equals(object obj) => obj is Vector2d v && v == this;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 31);
        public override string ToString() => "(" + Num.F(X) + "," + Num.F(Y) + ")";
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(double[] xyz) : this(xyz[0], xyz[1], xyz[2]) { }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double DistanceTo(Point3d p) => (p - this).Length;
        public Vector3d GetVectorTo(Point3d p) => p - this;
        public Point3d Add(Vector3d v) => this + v;
        public Point3d Subtract(Vector3d v) => this - v;
        public Vector3d GetAsVector() => new Vector3d(X, Y, Z);
        public Point2d Convert2d() => new Point2d(X, Y);
        public double[] ToArray() => new[] { X, Y, Z };
        public Point3d TransformBy(Matrix3d m) => m.Apply(this);
        public bool IsEqualTo(Point3d p) => IsEqualTo(p, Tolerance.Global);
        public bool IsEqualTo(Point3d p, Tolerance t) => DistanceTo(p) <= t.EqualPoint;
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator *(Matrix3d m, Point3d p) => m.Apply(p);
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public override bool Equals(object obj) => obj is Point3d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 31) ^ (Z.GetHashCode() * 961);
        public override string ToString() => "(" + Num.F(X) + "," + Num.F(Y) + "," + Num.F(Z) + ")";
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Vector3d(double[] xyz) : this(xyz[0], xyz[1], xyz[2]) { }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double LengthSqrd => X * X + Y * Y + Z * Z;
        public bool IsZeroLength() => Length <= Tolerance.Global.EqualVector;
        public Vector3d GetNormal() { var l = Length; return l == 0 ? this : new Vector3d(X / l, Y / l, Z / l); }
        public Vector3d Negate() => -this;
        public Vector3d MultiplyBy(double d) => new Vector3d(X * d, Y * d, Z * d);
        public Vector3d DivideBy(double d) => new Vector3d(X / d, Y / d, Z / d);
        public Vector3d Add(Vector3d v) => this + v;
        public Vector3d Subtract(Vector3d v) => this - v;
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public Vector3d TransformBy(Matrix3d m) => m.Apply(this);
        public Vector3d RotateBy(double angle, Vector3d axis) => TransformBy(Matrix3d.Rotation(angle, axis, Point3d.Origin));
        public double GetAngleTo(Vector3d v)
        {
            var d = Length * v.Length;
            return d == 0 ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(v) / d)));
        }
        /// <summary>Angle from this vector to v, counter-clockwise about the reference axis (0..2π).</summary>
        public double GetAngleTo(Vector3d v, Vector3d referenceVector)
        {
            var a = GetAngleTo(v);
            return CrossProduct(v).DotProduct(referenceVector) < 0 ? 2 * Math.PI - a : a;
        }
        public bool IsParallelTo(Vector3d v) => IsParallelTo(v, Tolerance.Global);
        public bool IsParallelTo(Vector3d v, Tolerance t) => GetNormal().CrossProduct(v.GetNormal()).Length <= Math.Max(t.EqualVector, 1e-9);
        public bool IsPerpendicularTo(Vector3d v) => Math.Abs(GetNormal().DotProduct(v.GetNormal())) <= 1e-9;
        public bool IsCodirectionalTo(Vector3d v) => IsParallelTo(v) && DotProduct(v) > 0;
        public bool IsEqualTo(Vector3d v) => (this - v).Length <= 1e-9;
        public bool IsEqualTo(Vector3d v, Tolerance t) => (this - v).Length <= t.EqualVector;
        public Vector3d GetPerpendicularVector() => Math.Abs(X) < 0.015625 && Math.Abs(Y) < 0.015625 ? YAxis.CrossProduct(this).GetNormal() : ZAxis.CrossProduct(this).GetNormal();
        public Vector2d Convert2d() => new Vector2d(X, Y);
        public double[] ToArray() => new[] { X, Y, Z };
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(Vector3d v, double d) => v.MultiplyBy(d);
        public static Vector3d operator *(double d, Vector3d v) => v.MultiplyBy(d);
        public static Vector3d operator /(Vector3d v, double d) => v.DivideBy(d);
        public static Vector3d operator *(Matrix3d m, Vector3d v) => m.Apply(v);
        public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);
        public override bool Equals(object obj) => obj is Vector3d v && v == this;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 31) ^ (Z.GetHashCode() * 961);
        public override string ToString() => "(" + Num.F(X) + "," + Num.F(Y) + "," + Num.F(Z) + ")";
    }

    public struct Scale3d
    {
        public Scale3d(double factor) : this(factor, factor, factor) { }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public override string ToString() => "(" + Num.F(X) + "," + Num.F(Y) + "," + Num.F(Z) + ")";
    }

    public struct CoordinateSystem3d
    {
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            Origin = origin; Xaxis = xAxis; Yaxis = yAxis; Zaxis = xAxis.CrossProduct(yAxis);
        }
        internal CoordinateSystem3d(Point3d origin, Vector3d x, Vector3d y, Vector3d z) { Origin = origin; Xaxis = x; Yaxis = y; Zaxis = z; }
        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
        public Vector3d Zaxis { get; }
    }

    /// <summary>A 4x4 affine transform, row-major; points are column vectors.</summary>
    public struct Matrix3d
    {
        readonly double[] m;

        public Matrix3d(double[] data)
        {
            if (data == null || data.Length != 16) throw new ArgumentException("16 values expected", nameof(data));
            m = (double[])data.Clone();
        }

        double[] D => m ?? IdentityData;
        static readonly double[] IdentityData = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        public static Matrix3d Identity => new Matrix3d(IdentityData);

        public double this[int row, int column] => D[row * 4 + column];
        public double get_ElementAt(int row, int column) => D[row * 4 + column];
        public double[] ToArray() => (double[])D.Clone();

        public CoordinateSystem3d CoordinateSystem3d
        {
            get
            {
                var d = D;
                return new CoordinateSystem3d(new Point3d(d[3], d[7], d[11]), new Vector3d(d[0], d[4], d[8]),
                    new Vector3d(d[1], d[5], d[9]), new Vector3d(d[2], d[6], d[10]));
            }
        }
        public Vector3d Translation => new Vector3d(D[3], D[7], D[11]);
        public bool IsUniscaledOrtho() => true;

        internal Point3d Apply(Point3d p)
        {
            var d = D;
            return new Point3d(d[0] * p.X + d[1] * p.Y + d[2] * p.Z + d[3], d[4] * p.X + d[5] * p.Y + d[6] * p.Z + d[7], d[8] * p.X + d[9] * p.Y + d[10] * p.Z + d[11]);
        }
        internal Vector3d Apply(Vector3d v)
        {
            var d = D;
            return new Vector3d(d[0] * v.X + d[1] * v.Y + d[2] * v.Z, d[4] * v.X + d[5] * v.Y + d[6] * v.Z, d[8] * v.X + d[9] * v.Y + d[10] * v.Z);
        }
        internal double Scale => Apply(Vector3d.XAxis).Length;

        public Matrix3d PreMultiplyBy(Matrix3d left) => left * this;
        public Matrix3d PostMultiplyBy(Matrix3d right) => this * right;

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var x = a.D; var y = b.D; var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return new Matrix3d(r);
        }

        public Matrix3d Transpose()
        {
            var d = D; var r = new double[16];
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) r[j * 4 + i] = d[i * 4 + j];
            return new Matrix3d(r);
        }

        public Matrix3d Inverse()
        {
            // Gauss-Jordan on the 4x4 matrix.
            var a = ToArray(); var inv = (double[])IdentityData.Clone();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r * 4 + c]) > Math.Abs(a[p * 4 + c])) p = r;
                if (Math.Abs(a[p * 4 + c]) < 1e-300) throw new InvalidOperationException("Matrix is singular");
                for (int k = 0; k < 4; k++)
                {
                    (a[c * 4 + k], a[p * 4 + k]) = (a[p * 4 + k], a[c * 4 + k]);
                    (inv[c * 4 + k], inv[p * 4 + k]) = (inv[p * 4 + k], inv[c * 4 + k]);
                }
                var f = a[c * 4 + c];
                for (int k = 0; k < 4; k++) { a[c * 4 + k] /= f; inv[c * 4 + k] /= f; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    var g = a[r * 4 + c];
                    for (int k = 0; k < 4; k++) { a[r * 4 + k] -= g * a[c * 4 + k]; inv[r * 4 + k] -= g * inv[c * 4 + k]; }
                }
            }
            return new Matrix3d(inv);
        }

        public static Matrix3d Displacement(Vector3d v) =>
            new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

        public static Matrix3d Scaling(double s, Point3d center) =>
            new Matrix3d(new double[] { s, 0, 0, center.X * (1 - s), 0, s, 0, center.Y * (1 - s), 0, 0, s, center.Z * (1 - s), 0, 0, 0, 1 });

        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var u = axis.GetNormal(); double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new Matrix3d(new double[]
            {
                t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y, 0,
                t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X, 0,
                t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c, 0,
                0, 0, 0, 1,
            });
            var cv = center.GetAsVector();
            return Displacement(cv) * r * Displacement(-cv);
        }

        public static Matrix3d Mirroring(Point3d p) => Scaling(-1, p);

        static Matrix3d FromAxes(Point3d o, Vector3d x, Vector3d y, Vector3d z) =>
            new Matrix3d(new double[] { x.X, y.X, z.X, o.X, x.Y, y.Y, z.Y, o.Y, x.Z, y.Z, z.Z, o.Z, 0, 0, 0, 1 });

        /// <summary>Maps the 'from' coordinate system onto the 'to' coordinate system.</summary>
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis) =>
            FromAxes(toOrigin, toXAxis, toYAxis, toZAxis) * FromAxes(fromOrigin, fromXAxis, fromYAxis, fromZAxis).Inverse();

        internal static Matrix3d PlaneToWorldOrIdentity(Vector3d normal) => normal.IsEqualTo(Vector3d.ZAxis) || normal.Length == 0 ? Identity : PlaneToWorld(normal);
        public static Matrix3d WorldToPlane(Vector3d normal) => PlaneToWorld(normal).Inverse();
        public static Matrix3d PlaneToWorld(Vector3d normal)
        {
            var z = normal.GetNormal();
            var x = z.GetPerpendicularVector();
            return FromAxes(Point3d.Origin, x, z.CrossProduct(x), z);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Matrix3d o)) return false;
            var a = D; var b = o.D;
            for (int i = 0; i < 16; i++) if (a[i] != b[i]) return false;
            return true;
        }
        public static bool operator ==(Matrix3d a, Matrix3d b) => a.Equals(b);
        public static bool operator !=(Matrix3d a, Matrix3d b) => !a.Equals(b);
        public override int GetHashCode() { int h = 0; foreach (var v in D) h = h * 31 + v.GetHashCode(); return h; }
        public override string ToString()
        {
            var rows = new string[4];
            for (int r = 0; r < 4; r++) rows[r] = Num.F(this[r, 0]) + "," + Num.F(this[r, 1]) + "," + Num.F(this[r, 2]) + "," + Num.F(this[r, 3]);
            return "((" + string.Join("),(", rows) + "))";
        }
    }

    public sealed class PointOnCurve3d
    {
        internal PointOnCurve3d(Point3d p) { Point = p; }
        public Point3d Point { get; }
    }

    public class Line3d
    {
        public Line3d() : this(Point3d.Origin, Vector3d.XAxis) { }
        public Line3d(Point3d point1, Point3d point2) : this(point1, point2 - point1) { }
        public Line3d(Point3d point, Vector3d direction) { PointOnLine = point; Direction = direction; }
        public Point3d PointOnLine { get; private set; }
        public Vector3d Direction { get; private set; }
        public void Set(Point3d point1, Point3d point2) { PointOnLine = point1; Direction = point2 - point1; }
        public PointOnCurve3d GetClosestPointTo(Point3d p)
        {
            var d = Direction.GetNormal();
            return new PointOnCurve3d(PointOnLine + d * (p - PointOnLine).DotProduct(d));
        }
        /// <summary>The point of this line that projects along projectDirection closest to p.</summary>
        public PointOnCurve3d GetProjectedClosestPointTo(Point3d p, Vector3d projectDirection)
        {
            var n = projectDirection.GetNormal();
            var o = PointOnLine - n * (PointOnLine - p).DotProduct(n);
            var dir = Direction - n * Direction.DotProduct(n);
            if (dir.Length == 0) return new PointOnCurve3d(PointOnLine);
            var t = (p - o).DotProduct(dir) / dir.DotProduct(dir);
            return new PointOnCurve3d(PointOnLine + Direction * t);
        }
        public double GetDistanceTo(Point3d p) => GetClosestPointTo(p).Point.DistanceTo(p);
        public Line3d TransformBy(Matrix3d m) { PointOnLine = PointOnLine.TransformBy(m); Direction = Direction.TransformBy(m); return this; }
    }

    public class Point3dCollection : List<Point3d>
    {
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] points) : base(points) { }
    }

    public class Point2dCollection : List<Point2d>
    {
        public Point2dCollection() { }
        public Point2dCollection(Point2d[] points) : base(points) { }
    }

    public class Plane
    {
        public Plane() : this(Point3d.Origin, Vector3d.ZAxis) { }
        public Plane(Point3d origin, Vector3d normal) { PointOnPlane = origin; Normal = normal.GetNormal(); }
        public Point3d PointOnPlane { get; }
        public Vector3d Normal { get; }
    }

    static class Num
    {
        public static string F(double d) => Math.Round(d, 6).ToString("0.######", CultureInfo.InvariantCulture);
        public static double Angle(double a) { a %= 2 * Math.PI; return a < 0 ? a + 2 * Math.PI : a; }
    }
}
