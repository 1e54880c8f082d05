// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry namespace: points, vectors, matrices and lines in 2D/3D.
using System;
using System.Collections.Generic;
using AcadStandIn;

namespace Autodesk.AutoCAD.Geometry
{
    public sealed class Tolerance
    {
        /// <summary>
        /// The first argument is dropped, so this stub has no vector tolerance. AutoCAD keeps it as
        /// EqualVector for vector comparisons.
        /// </summary>
        public Tolerance(double equalVector, double equalPoint) { EqualPoint = equalPoint; }
        public double EqualPoint { get; }
        public static Tolerance Global { get; set; } = new Tolerance(1e-12, 1e-10);
    }

    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public override string ToString() => "(" + Fmt.F(X) + "," + Fmt.F(Y) + ")";
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public double Length => Math.Sqrt(X * X + Y * Y);
        public Vector2d RotateBy(double angle) => new Vector2d(X * Math.Cos(angle) - Y * Math.Sin(angle), X * Math.Sin(angle) + Y * Math.Cos(angle));
        public double GetAngleTo(Vector2d v) => Math.Acos(Math.Max(-1, Math.Min(1, (X * v.X + Y * v.Y) / (Length * v.Length))));
        public override string ToString() => "(" + Fmt.F(X) + "," + Fmt.F(Y) + ")";
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double DistanceTo(Point3d p) => (p - this).Length;
        public Vector3d GetVectorTo(Point3d p) => p - this;
        internal Vector3d GetAsVector() => new Vector3d(X, Y, Z);
        public Point3d TransformBy(Matrix3d m) => m.Apply(this);
        public bool IsEqualTo(Point3d p, Tolerance t) => DistanceTo(p) <= t.EqualPoint;
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public override bool Equals(object obj) => obj is Point3d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 31) ^ (Z.GetHashCode() * 961);
        public override string ToString() => "(" + Fmt.F(X) + "," + Fmt.F(Y) + "," + Fmt.F(Z) + ")";
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(LengthSqrd);
        public double LengthSqrd => X * X + Y * Y + Z * Z;
        public Vector3d GetNormal() { var l = Length; return l == 0 ? this : new Vector3d(X / l, Y / l, Z / l); }
        public Vector3d MultiplyBy(double d) => new Vector3d(X * d, Y * d, Z * d);
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public Vector3d TransformBy(Matrix3d m) => m.Apply(this);
        public Vector3d RotateBy(double angle, Vector3d axis) => TransformBy(Matrix3d.Rotation(angle, axis, Point3d.Origin));
        public double GetAngleTo(Vector3d v)
        {
            var d = Length * v.Length;
            return d == 0 ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(v) / d)));
        }
        /// <summary>A unit vector at right angles to this one.</summary>
        public Vector3d GetPerpendicularVector() => Math.Abs(X) < 0.015625 && Math.Abs(Y) < 0.015625 ? YAxis.CrossProduct(this).GetNormal() : ZAxis.CrossProduct(this).GetNormal();
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(Vector3d v, double d) => v.MultiplyBy(d);
        public static Vector3d operator *(double d, Vector3d v) => v.MultiplyBy(d);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public override bool Equals(object obj) => obj is Vector3d v && v.X == X && v.Y == Y && v.Z == Z;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 31) ^ (Z.GetHashCode() * 961);
        public override string ToString() => "(" + Fmt.F(X) + "," + Fmt.F(Y) + "," + Fmt.F(Z) + ")";
    }

    public struct Scale3d
    {
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public override string ToString() => "(" + Fmt.F(X) + "," + Fmt.F(Y) + "," + Fmt.F(Z) + ")";
    }

    public struct CoordinateSystem3d
    {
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
        internal static Matrix3d Identity => new Matrix3d(IdentityData);

        /// <summary>The element at row, column (the name AutoCAD's named indexer compiles to).</summary>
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

        /// <summary>This matrix followed by... (this * right): right is applied first.</summary>
        public Matrix3d PostMultiplyBy(Matrix3d right) => Multiply(this, right);

        internal static Matrix3d Multiply(Matrix3d a, Matrix3d b)
        {
            var x = a.D; var y = b.D; var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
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
            return Multiply(Multiply(Displacement(cv), r), Displacement(-cv));
        }

        internal static Matrix3d FromAxes(Point3d o, Vector3d x, Vector3d y, Vector3d z) =>
            new Matrix3d(new double[] { x.X, y.X, z.X, o.X, x.Y, y.Y, z.Y, o.Y, x.Z, y.Z, z.Z, o.Z, 0, 0, 0, 1 });

        /// <summary>Maps the 'from' coordinate system onto the 'to' coordinate system.</summary>
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis) =>
            Multiply(FromAxes(toOrigin, toXAxis, toYAxis, toZAxis), FromAxes(fromOrigin, fromXAxis, fromYAxis, fromZAxis).Inverse());

        public override bool Equals(object obj)
        {
            if (!(obj is Matrix3d o)) return false;
            var a = D; var b = o.D;
            for (int i = 0; i < 16; i++) if (a[i] != b[i]) return false;
            return true;
        }
        public override int GetHashCode() { int h = 0; foreach (var v in D) h = h * 31 + v.GetHashCode(); return h; }
    }

    public sealed class PointOnCurve3d
    {
        internal PointOnCurve3d(Point3d p) { Point = p; }
        public Point3d Point { get; }
    }

    public class Line3d
    {
        Point3d pointOnLine;
        public Line3d(Point3d point1, Point3d point2) { pointOnLine = point1; Direction = point2 - point1; }
        public Vector3d Direction { get; private set; }
        public PointOnCurve3d GetClosestPointTo(Point3d p)
        {
            var d = Direction.GetNormal();
            return new PointOnCurve3d(pointOnLine + d * (p - pointOnLine).DotProduct(d));
        }
        /// <summary>The point of this line that projects along projectDirection closest to p.</summary>
        public PointOnCurve3d GetProjectedClosestPointTo(Point3d p, Vector3d projectDirection)
        {
            var n = projectDirection.GetNormal();
            var o = pointOnLine - n * (pointOnLine - p).DotProduct(n);
            var dir = Direction - n * Direction.DotProduct(n);
            if (dir.Length == 0) return new PointOnCurve3d(pointOnLine);
            var t = (p - o).DotProduct(dir) / dir.DotProduct(dir);
            return new PointOnCurve3d(pointOnLine + Direction * t);
        }
        public Line3d TransformBy(Matrix3d m) { pointOnLine = pointOnLine.TransformBy(m); Direction = Direction.TransformBy(m); return this; }
    }

    public class Point3dCollection : List<Point3d> { }
}
