/*
 * Integer 2D point built on Point2<int> that keeps a copy of its coordinates in a tuple, which
 * IsZero, Negated and the hash code read, while equality, arithmetic and distances read X and Y
 * from the base. Implicit conversions to and from (int, int) let tuples stand in for points, and
 * both arithmetic operators return new instances.
 */
using System;
using System.Diagnostics;
using MathNet.Spatial.Euclidean;

namespace SyveRia.Models.Geometry
{
    [DebuggerDisplay("({X}, {Y})")]
    public class Int2 : Point2<int>
    {
        /// <summary>
        /// Must hold the same values as the base X and Y, because GetHashCode uses this tuple while
        /// Equals compares X and Y; each constructor sets both from the same numbers.
        /// </summary>
        private (int, int) _tuple;

        public Int2((int, int) tuple) : base(tuple.Item1, tuple.Item2)
        {
            this._tuple = tuple;
        }

        /// <summary>
        /// The casts truncate toward zero, so (2.7, -1.9) becomes (2, -1) and the fractional parts
        /// are lost.
        /// </summary>
        public Int2(Point2D v) : base((int)v.X, (int)v.Y)
        {
            this._tuple = ((int)v.X, (int)v.Y);
        }

        public Int2(int x, int y) : base(x, y)
        {
            this._tuple = (x, y);
        }

        public Point2D Point2D
        {
            get { return new Point2D(X, Y); }
        }

        public bool IsZero
        {
            get { return this._tuple.Item1 == 0 && this._tuple.Item2 == 0; }
        }

        public static Int2 operator -(Int2 a, Int2 b)
        {
            return new Int2(a.X - b.X, a.Y - b.Y);
        }

        public static Int2 operator +(Int2 a, Int2 b)
        {
            return new Int2(a.X + b.X, a.Y + b.Y);
        }

        public static bool operator ==(Int2 a, Int2 b)
        {
            // Casting to object keeps the null test from calling this operator again; two nulls
            // are equal, and a single null ends in Equals(null), which returns false.
            if ((object)a == null)
            {
                if ((object)b == null)
                    return true;
                return b.Equals(a);
            }

            return a.Equals(b);
        }

        public static bool operator !=(Int2 a, Int2 b)
        {
            return !(a == b);
        }

        /// <summary>
        /// 以tuple作为参数，转为Int2类型
        /// </summary>
        /// <param name="tuple"></param>
        public static implicit operator Int2((int, int) tuple)
        {
            return new Int2(tuple.Item1, tuple.Item2);
        }

        /// <summary>
        /// 强转为元组类型
        /// </summary>
        /// <param name="point"></param>
        public static implicit operator (int, int)(Int2 point)
        {
            return (point.X, point.Y);
        }

        /// <summary>
        /// 计算与指定点的距离
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public double DistanceTo(Int2 other)
        {
            // Euclidean distance, e.g. from (0, 0) to (3, 4) gives sqrt(9 + 16) = 5.
            return Math.Sqrt(Math.Pow(this.X - other.X, 2) + Math.Pow(this.Y - other.Y, 2));
        }

        /// <summary>
        /// 计算与指定点的距离
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public double DistanceTo(Point2<int> other)
        {

            return Math.Sqrt((other.X - this.X) * (other.X - this.X) + (other.Y - this.Y) * (other.Y - this.Y));
        }

        /// <summary>
        /// 取反
        /// </summary>
        /// <returns>new Int2()</returns>
        public Int2 Negated()
        {
            // Negates each component, e.g. (3, -2) becomes (-3, 2).
            return new Int2(-1 * _tuple.Item1, -1 * _tuple.Item2);
        }

        public override int GetHashCode()
        {
            return _tuple.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var item = obj as Int2;
            // This != runs the operator above, which calls item.Equals(null) and gets false, so
            // the check ends without looping.
            return item != null
                && this.X == item.X
                && this.Y == item.Y;
        }
    }
}
