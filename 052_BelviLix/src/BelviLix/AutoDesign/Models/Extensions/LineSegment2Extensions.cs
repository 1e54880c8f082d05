/*
 * Provides 2D segment and line geometry: shortening by a margin, distance and closest point to a
 * point, line and segment intersection, and projection onto a segment's line. Segment intersection
 * intersects the two infinite lines with the slope-intercept routine and keeps the hit only if
 * IsOnSegment accepts it for both segments. GetDistance uses the same routine against a
 * perpendicular through the point, then clamps to the nearer end when the foot lies outside.
 */
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using System;

namespace BelviLix.AutoDesign.Models.Extensions
{
    public static class LineSegment2Extensions
    {
        /// <summary>
        /// The segment's end points moved <paramref name="margin"/> inwards along it; false when the
        /// segment is not longer than twice the margin.
        /// </summary>
        public static bool GetOffsettedPoints(this LineSegment2 segment, double margin, out Vector2 offsettedStart, out Vector2 offsettedEnd)
        {
            offsettedStart = segment.Start;
            offsettedEnd = segment.End;
            // A length equal to twice the margin also fails, and on failure both outs keep the
            // original end points.
            if (segment.Length <= 2 * margin)
                return false;
            offsettedStart = segment.Start + segment.Direction * margin;
            offsettedEnd = segment.End - segment.Direction * margin;
            return true;
        }

        /// <summary>
        /// Returns the distance between <paramref name="segment"/> and <paramref name="point"/>.
        /// <paramref name="closestPoint"/> will be set to the point on <paramref name="segment"/> that lies 
        /// closest to <paramref name="point"/>.
        /// </summary>
        public static double GetDistance(this LineSegment2 segment, Vector2 point, out Vector2? closestPoint)
        {
            closestPoint = null;
            if (segment.Start.Equals(segment.End))
            {
                // Segment is single point, so use the distance between it and the point.
                closestPoint = segment.Start;
                return (segment.Start - point).Length;
            }
            
            Line2 lineSegment = Line2.FromPoints(segment.Start, segment.End);

            // (Y, -X) is the direction turned a quarter turn, so this line through the point meets
            // the segment's line at the foot of the perpendicular.
            var dirVector = new Vector2(lineSegment.Direction.Y, -lineSegment.Direction.X);
            var perpendicularLine = Line2.FromPoints(point, point + dirVector);
            var intersection = lineSegment.IntersectWith(perpendicularLine);

            if (!intersection.Value.Equals(segment.Start) && !intersection.Value.Equals(segment.End))
            {
                var vectorToIntersection = intersection.Value - segment.Start;
                var vectorFromIntersection = intersection.Value - segment.End;

                var unitedToIntersection = vectorToIntersection.Normalize();
                var unitedFromIntersection = vectorFromIntersection.Normalize();

                // The two vectors share a direction only when the foot lies beyond an end, and
                // then the nearer end is used. For segment (0,0)-(10,0) and point (12,3) the foot
                // is (12,0), both vectors point along +X, End is nearer, and the distance is
                // sqrt(13).
                if (unitedToIntersection.Equals(unitedFromIntersection))
                {
                    if (vectorToIntersection.Length < vectorFromIntersection.Length)
                    {
                        intersection = segment.Start;
                    }
                    else
                    {
                        intersection = segment.End;
                    }
                }
            }

            closestPoint = intersection.Value;
            return (closestPoint.Value - point).Length;
        }

        public static Vector2? IntersectWith(this LineSegment2 segment, LineSegment2 other)
        {
            var line1 = Line2.FromPoints(segment.Start, segment.End);
            var line2 = Line2.FromPoints(other.Start, other.End);

            var intersection = line1.IntersectWith(line2);
            // The point must lie on both segments.
            if (intersection != null && segment.IsOnSegment(intersection.Value) && other.IsOnSegment(intersection.Value))
            {
                return intersection;
            }
            else
            {
                return null;
            }
        }

        public static Vector2? IntersectWith(this Line2 line, Line2 other)
        {
            var linePoint = line.Point;
            var otherPoint = other.Point;
            var lineDirection = line.Direction;
            var otherDirection = other.Direction;

            // Only identical directions return null here; opposite directions fall through to the
            // slope test.
            if (lineDirection.Equals(otherDirection)) return null;

            // a is the slope: ±infinity for a vertical direction and 0 for a zero vector. b is the
            // x of a vertical line, otherwise the y-intercept.
            double a = Math.Abs(lineDirection.X - 0) <= 0.000001 ? Math.Abs(lineDirection.Y - 0) <= 0.000001 ? 0 : lineDirection.Y > 0 ? double.PositiveInfinity : double.NegativeInfinity : lineDirection.Y / lineDirection.X;
            double b = double.IsInfinity(a) ? linePoint.X : Math.Abs(a - 0) <= 0.000001 ? linePoint.Y : linePoint.Y - a * linePoint.X;
            
            // Vertical is tested here with exact == 0 rather than the tolerance used for the first
            // line.
            double c = otherDirection.X == 0 ? Math.Abs(otherDirection.Y - 0) <= 0.000001 ? 0 : otherDirection.Y > 0 ? double.PositiveInfinity : double.NegativeInfinity : otherDirection.Y / otherDirection.X;
            double d = double.IsInfinity(c) ? otherPoint.X : Math.Abs(c - 0) <= 0.000001 ? otherPoint.Y : otherPoint.Y - c * otherPoint.X;

            // Equal slopes, or both lines vertical, mean parallel lines. They count as meeting
            // only if the intercepts are exactly equal, and then the first line's point stands for
            // the overlap.
            if (Math.Abs(a - c) <= 0.000001 || (double.IsInfinity(a) && double.IsInfinity(c)))
            {
                if (b == d)
                {
                    return line.Point;
                }
                else
                {
                    return null;
                }
            }
            else if (double.IsInfinity(a))
            {
                // The first line is vertical at x = b, so y comes from the second line: x = 2
                // against y = 3x + 1 gives (2,7).
                return new Vector2(b, c * b + d);
            }
            else if (double.IsInfinity(c))
            {
                return new Vector2(d, a * d + b);
            }

            // Solves a·x + b = c·x + d, so y = 2x and y = -x + 3 meet at x = 1, y = 2.
            var x = (d - b) / (a - c);
            var y = a * x + b;
            return new Vector2(x, y);
        }

        public static bool IsOnSegment(this LineSegment2 segment, Vector2 point, double tolerance = 0.001)
        {
            // Points within tolerance of an end are accepted before any direction is taken from
            // them.
            if (segment.Start.IsAlmostEqual(point, tolerance) || segment.End.IsAlmostEqual(point, tolerance))
            {
                return true;
            }

            // Between the ends the two unit vectors are opposite and sum to nearly zero. Beyond an
            // end they share a direction and sum to length 2, and off the line the length falls in
            // between.
            var toStart = (point - segment.Start).UnitVector();
            var toEnd = (point - segment.End).UnitVector();
            var sum = toStart + toEnd;

            return sum.Length.IsAlmostEqual(0, tolerance);
        }

        public static Vector2 NearestPointOnLine(this LineSegment2 segment, Vector2 pnt)
        {
            // Projects onto the infinite line without clamping, so start (0,0), direction (1,0)
            // and point (-2,1) give (-2,0), before the start.
            var dir = segment.Direction.Normalize();
            var distance = pnt.Subtract(segment.Start).DotProduct(dir);
            return segment.Start.Add(dir.Multiply(distance));
        }

        /// <summary>
        /// Same unclamped projection for the interface type.
        /// </summary>
        public static IVector2 NearestPointOnLine(this LineSegment2 segment, IVector2 pnt)
        {
            var dir = segment.Direction.Normalize();
            var distance = pnt.Subtract(segment.Start).DotProduct(dir);
            return segment.Start.Add(dir.Multiply(distance));
        }
    }
}
