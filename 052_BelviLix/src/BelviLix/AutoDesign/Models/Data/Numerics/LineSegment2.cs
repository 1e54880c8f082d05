using System;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;

namespace BelviLix.AutoDesign.Models.Data.Numerics
{
    /// <summary>
    /// A 2D segment from Start to End; Direction is the unit vector from Start to End.
    /// </summary>
    public struct LineSegment2
    {
        public LineSegment2(Vector2 start, Vector2 end)
        {
            Start = start;
            End = end;
        }

        public LineSegment2(IVector2 start, IVector2 end) : this(start.ToVector2(), end.ToVector2())
        {
        }

        public Vector2 Start { get; set; }

        public Vector2 End { get; set; }

        public Vector2 Direction => (End - Start).Normalize();

        public double Length => (End - Start).Length;

        public Line2 ToLine() => Line2.FromPoints(Start, End);

        public bool AreParallel(LineSegment2 other, double tolerance = 0.000001) => ToLine().AreParallel(other.ToLine(), tolerance);

        /// <summary>
        /// The point nearest to <paramref name="point"/>, on the segment or, when <paramref name="mustBeOnSegment"/>
        /// is false, on its infinite line.
        /// </summary>
        public Vector2 ClosestPointTo(Vector2 point, bool mustBeOnSegment = true)
        {
            var length = Length;
            if (length == 0)
            {
                return Start;
            }
            var t = (point - Start).DotProduct(End - Start) / (length * length);
            if (mustBeOnSegment)
            {
                t = Math.Max(0, Math.Min(1, t));
            }
            return Start + (End - Start) * t;
        }

        public double ClosestDistanceTo(Vector2 point, out Vector2 closestPoint)
        {
            closestPoint = ClosestPointTo(point);
            return closestPoint.DistanceTo(point);
        }
    }
}
