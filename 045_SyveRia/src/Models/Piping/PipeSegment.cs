/*
 * A straight pipe run stored by its two end points. Its direction and length are computed from
 * those points through Point3D conversion on every read, so moving a point updates both.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models.Geometry;

namespace SyveRia.Models.Piping
{
    /// <summary>
    /// A straight piece of pipe between two points.
    /// </summary>
    public class PipeSegment : IPipeworkPart
    {
        public PipeSegment()
        {
        }

        public PipeSegment(Point3<double> startPoint, Point3<double> endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Point3<double> StartPoint { get; set; }
        public Point3<double> EndPoint { get; set; }
        /// <summary>
        /// A segment from (0,0,0) to (0,0,3) has direction (0,0,1) and Lenght 3.
        /// </summary>
        public UnitVector3D Direction => (EndPoint.ToPoint3D() - StartPoint.ToPoint3D()).Normalize();
        public PipeworkPartType Type => PipeworkPartType.Segment;
        public double Lenght => StartPoint.ToPoint3D().DistanceTo(EndPoint.ToPoint3D());
    }
}
