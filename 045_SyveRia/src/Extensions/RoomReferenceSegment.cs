/*
 * Models a straight segment with a diameter between two 3D points, and derives its unit
 * directions, its footprint as a 2D polygon and its padded vertical extent. Every derived value is
 * recomputed from StartPoint, EndPoint and Diameter on each read, so setting any of them changes
 * the others at once.
 */
using MathNet.Spatial.Euclidean;
using System;
using System.Linq;

namespace SyveRia.Extensions
{
    public class RoomReferenceSegment
    {
        public Point3D StartPoint { get; set; }
        public Point3D EndPoint { get; set; }
        public UnitVector3D Direction3D { get { return (EndPoint - StartPoint).Normalize(); } }
        public Vector2D Direction2D { get { var dir3 = this.Direction3D; return new Vector2D(dir3.X, dir3.Y).Normalize(); } }
        public UnitVector3D SideDirection3D //rotate CW by 90 degrees
        {
            // Crossing with +Z gives (dy, -dx, 0), so (1,0,0) becomes (0,-1,0); the result always
            // lies in the XY plane.
            get { return this.Direction3D.CrossProduct(new Vector3D(0, 0, 1)).Normalize(); }
        }
        public Vector2D SideDirection2D //rotate CW by 90 degrees
        {
            get { var dir3 = this.SideDirection3D; return new Vector2D(dir3.X, dir3.Y).Normalize(); }
        }
        public double Diameter { get; set; }
        /// <summary>
        /// Compares only the horizontal distance against a fixed tolerance of 10 in the points'
        /// units; Z is ignored.
        /// </summary>
        public bool IsVertical { get { return this.StartPoint.DistanceTo(new Point3D(EndPoint.X, EndPoint.Y, StartPoint.Z)) < 10; } }

        public Polygon2D GetPolygon2D()
        {
            // A near-vertical segment has no usable horizontal direction, so its footprint is a
            // Diameter-wide square centred on StartPoint.
            if (IsVertical)
            {

                return new Polygon2D(new[] {
                new Point2D(StartPoint.X - Diameter/2, StartPoint.Y - Diameter/2),
                new Point2D(StartPoint.X + Diameter/2, StartPoint.Y - Diameter/2),
                new Point2D(StartPoint.X + Diameter/2, StartPoint.Y + Diameter/2),
                new Point2D(StartPoint.X - Diameter/2, StartPoint.Y + Diameter/2)
            });
            }

            var startPoint2D = new Point2D(StartPoint.X, StartPoint.Y);
            var endPoint2D = new Point2D(EndPoint.X, EndPoint.Y);
            var w = startPoint2D.DistanceTo(endPoint2D);
            // Steps half a diameter against the side direction, then sweeps a Diameter-wide
            // rectangle along the segment: start (0,0), end (10,0) and Diameter 2 give side (0,-1)
            // and corners (0,1), (10,1), (10,-1), (0,-1).
            var start = startPoint2D - Diameter / 2 * SideDirection2D;
            var end = start + w * Direction2D;
            var sw = end + Diameter * SideDirection2D;
            var nw = sw - w * Direction2D;

            return new Polygon2D(new[]{
                start,
                end,
                sw,
                nw,
            });
        }

        /// <summary>
        /// Pads the Z range by half a diameter at each end, e.g. Z values 3 and 7 with Diameter 2
        /// give LoZ 2 and HiZ 8.
        /// </summary>
        public double LoZ { get { return Math.Min(StartPoint.Z, EndPoint.Z) - Diameter / 2; } }
        public double HiZ { get { return Math.Max(StartPoint.Z, EndPoint.Z) + Diameter / 2; } }
    }
}
