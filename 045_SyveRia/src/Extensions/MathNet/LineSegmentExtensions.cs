using MathNet.Spatial.Euclidean;

namespace SyveRia.Extensions.MathNet
{
    public static class LineSegmentExtensions
    {
        /// <summary>The distance from a point to the nearest point of the segment.</summary>
        public static double DistanceTo(this LineSegment2D segment, Point2D point) => segment.ClosestPointTo(point).DistanceTo(point);

        /// <summary>The distance from a point to the nearest point of the segment.</summary>
        public static double DistanceTo(this LineSegment3D segment, Point3D point) => segment.ClosestPointTo(point).DistanceTo(point);

        /// <summary>The unbounded line through the segment.</summary>
        public static Line2D ToLine2D(this LineSegment2D segment) => new Line2D(segment.StartPoint, segment.EndPoint);

        /// <summary>The unbounded line through the segment.</summary>
        public static Line3D ToLine3D(this LineSegment3D segment) => new Line3D(segment.StartPoint, segment.EndPoint);
    }
}
