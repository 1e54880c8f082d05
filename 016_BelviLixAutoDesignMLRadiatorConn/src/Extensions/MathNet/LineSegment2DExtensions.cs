/*
 * Adds MathNet line-segment helpers that build an unbounded line through a segment's endpoints and
 * measure a point's distance to the segment.
 */
using MathNet.Spatial.Euclidean;

namespace BelviLix.AutoDesign.ML.RadiatorConnections.Score.Extensions.MathNet
{
    static class LineSegment2DExtensions
    {
        public static Line2D ToLine2D(this LineSegment2D ls2D)
        {
            return new Line2D(ls2D.StartPoint, ls2D.EndPoint);
        }

        /// <summary>
        /// Measures to the closest point on the segment itself, so a point beyond an end is
        /// measured to that endpoint.
        /// </summary>
        public static double DistanceTo(this LineSegment2D ls2D, Point2D pt2D)
        {
            return ls2D.ClosestPointTo(pt2D).DistanceTo(pt2D);
        }
    }
}
