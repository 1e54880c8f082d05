using System;
using BelviLix.AutoDesign.Models.Extensions;

namespace BelviLix.AutoDesign.Models.Data.Numerics
{
    /// <summary>
    /// An infinite 2D line through Point along the unit vector Direction.
    /// </summary>
    public struct Line2
    {
        public Line2(Vector2 point, Vector2 direction)
        {
            Point = point;
            Direction = direction.Normalize();
        }

        public Vector2 Point { get; set; }

        public Vector2 Direction { get; set; }

        public static Line2 FromPoints(Vector2 start, Vector2 end) => new Line2(start, end - start);

        public static Line2 FromDir(Vector2 point, Vector2 direction) => new Line2(point, direction);

        /// <summary>
        /// True when the directions are parallel or opposite within the tolerance (sine of the angle between them).
        /// </summary>
        public bool AreParallel(Line2 other, double tolerance = 0.000001)
        {
            return Math.Abs(Direction.X * other.Direction.Y - Direction.Y * other.Direction.X) <= tolerance;
        }

        public Vector2 NearestPointOnLine(Vector2 point)
        {
            return Point + Direction * (point - Point).DotProduct(Direction);
        }
    }
}
