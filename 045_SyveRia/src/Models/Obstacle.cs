using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Models.Geometry;

namespace SyveRia.Models
{
    /// <summary>
    /// Something the router must avoid or weigh: a floor-plan polygon extruded from LoZ to HiZ.
    /// </summary>
    public class Obstacle
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public int ArrayID { get; set; }
        public ObstacleType Type { get; set; }
        public Polygon2D Polygon2D { get; set; }
        public double LoZ { get; set; }
        public double HiZ { get; set; }
        public double DifficultyLevel { get; set; }
        public double NearCellPreferWeight { get; set; }
        public ObstaclePositioningType PositioningType { get; set; } = ObstaclePositioningType.Unspecified;

        /// <summary>Centre of the obstacle's bounding box.</summary>
        public Point3D Position
        {
            get
            {
                var (min, max) = Polygon2D.GetAxisAlignedBoundingBox();
                return new Point3D((min.X + max.X) / 2, (min.Y + max.Y) / 2, (LoZ + HiZ) / 2);
            }
        }

        /// <summary>Size of the obstacle's bounding box.</summary>
        public Point3D Size
        {
            get
            {
                var (min, max) = Polygon2D.GetAxisAlignedBoundingBox();
                return new Point3D(max.X - min.X, max.Y - min.Y, HiZ - LoZ);
            }
        }

        /// <summary>Length of the obstacle's longest edge (a wall's length).</summary>
        public double Width => LongestEdge().Length;

        /// <summary>Direction of the obstacle's longest edge.</summary>
        public Vector2D WidthDirection => LongestEdge().Direction;

        public static Obstacle FromPolygon(Polygon2D polygon, ObstacleType Type, double HiZ, double LoZ, double DifficultyLevel,
            string Id = null, string Description = null, int ArrayID = 0)
        {
            return new Obstacle
            {
                Polygon2D = polygon,
                Type = Type,
                HiZ = HiZ,
                LoZ = LoZ,
                DifficultyLevel = DifficultyLevel,
                Id = Id,
                Description = Description,
                ArrayID = ArrayID,
            };
        }

        /// <summary>
        /// An axis-aligned box obstacle given by its centre and size.
        /// </summary>
        public static Obstacle FromBoundingBox(Point3<double> position, Point3<double> size, ObstacleType type,
            double difficultyLevel = 0, string id = null)
        {
            var min = new Point2D(position.X - size.X / 2, position.Y - size.Y / 2);
            var polygon = new Polygon2D(min, new Point2D(min.X + size.X, min.Y), new Point2D(min.X + size.X, min.Y + size.Y),
                new Point2D(min.X, min.Y + size.Y));
            return FromPolygon(polygon, type, position.Z + size.Z / 2, position.Z - size.Z / 2, difficultyLevel, id);
        }

        /// <summary>Lowers the obstacle's bottom by the given length, so it reaches further down.</summary>
        public void ExtrudeBottom(double length) => LoZ -= length;

        /// <summary>
        /// The floor-plan polygon grown by offset on every side (square corners).
        /// </summary>
        public Polygon2D GetOffsetPolygon2D(double offset)
        {
            if (Math.Abs(offset) < 1e-9) return Polygon2D;
            var grown = Clipper.OffsetPolygons(new List<List<IntPoint>>
            {
                Polygon2D.Vertices.Select(v => new IntPoint((long)Math.Round(v.X), (long)Math.Round(v.Y))).ToList()
            }, offset).FirstOrDefault();
            return grown == null || grown.Count < 3 ? Polygon2D : new Polygon2D(grown.Select(p => new Point2D(p.X, p.Y)));
        }

        /// <summary>
        /// A copy grown by offset on every side and in height.
        /// </summary>
        public Obstacle GetOffsettedObstacle(double offset)
        {
            var copy = (Obstacle)MemberwiseClone();
            copy.Polygon2D = GetOffsetPolygon2D(offset);
            copy.LoZ = LoZ - offset;
            copy.HiZ = HiZ + offset;
            return copy;
        }

        private LineSegment2D LongestEdge() => Polygon2D.Edges.OrderByDescending(e => e.Length).First();
    }
}
