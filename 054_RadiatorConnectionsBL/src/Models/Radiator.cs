/*
 * A terminal with a size and a rotation about the vertical axis. It works out an axis-aligned
 * bounding box of its possibly rotated footprint and exposes its first two connections as supply
 * and return.
 */
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using SyveRia.Extensions;
using SyveRia.Models;
using MoreLinq.Extensions;
using System.Linq;

namespace RadiatorConnections.BL.Models
{
    public class Radiator : Terminal
    {
        public Point3D Size { get; set; }

        public double RotationAngleDeg { get; set; }

        /// <summary>
        /// X and Y come from the rotated footprint, Z from the unrotated height, and offset widens
        /// only X and Y. Example: Size (1000, 100, 600) at the origin, rotated 90°, gives min
        /// (−50−offset, −500−offset, −300) and max (50+offset, 500+offset, 300).
        /// </summary>
        public (Point3D min, Point3D max) GetBoundingBox(double offset = 0)
        {
            var minX = this.CenterPosition.X - Size.X / 2;
            var minY = this.CenterPosition.Y - Size.Y / 2;
            var minZ = this.CenterPosition.Z - Size.Z / 2;

            var maxZ = this.CenterPosition.Z + Size.Z / 2;

            var p1 = new Point2D(minX, minY);
            var p2 = new Point2D(minX + Size.X, minY);
            var p3 = new Point2D(minX + Size.X, minY + Size.Y);
            var p4 = new Point2D(minX, minY + Size.Y);

            var poly = new Polygon2D(p1, p2, p3, p4);

            // Only angles whose magnitude is above the tolerance rotate; near-zero angles keep the
            // unrotated rectangle.
            if (System.Math.Abs(RotationAngleDeg) > 1e-5)
            {
                poly = poly.RotateAround(Angle.FromDegrees(RotationAngleDeg), CenterPosition.ToPoint2D());
            }

            // Seeds min and max with the first vertex, then scans all four.
            minX = poly.Vertices.ElementAt(0).X;
            minY = poly.Vertices.ElementAt(0).Y;

            var maxX = minX;
            var maxY = minY;

            poly.Vertices.ForEach(pt =>
            {
                if (pt.X < minX) minX = pt.X;
                if (pt.Y < minY) minY = pt.Y;
                if (pt.X > maxX) maxX = pt.X;
                if (pt.Y > maxY) maxY = pt.Y;
            });

            //add offset so it's a tiny bit bigger
            minX -= offset;
            minY -= offset;

            maxX += offset;
            maxY += offset;

            return (new Point3D(minX, minY, minZ), new Point3D(maxX, maxY, maxZ));
            
        }

        /// <summary>
        /// Gets/sets the first (supply) connection
        /// </summary>
        public TerminalConnection SupplyConnection
        {
            // Connection slot 0 is treated as supply.
            get => GetConnection(0);
            set => SetConnection(value, 0);
        }

        /// <summary>
        /// Gets/sets the second (return) connection
        /// </summary>
        public TerminalConnection ReturnConnection
        {
            // Connection slot 1 is treated as return.
            get => GetConnection(1);
            set => SetConnection(value, 1);
        }
    }
}
