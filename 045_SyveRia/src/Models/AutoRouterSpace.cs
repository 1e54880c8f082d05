using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using SyveRia.Extensions;
using SyveRia.Models.Geometry;

namespace SyveRia.Models
{
    /// <summary>
    /// The box the router works in: its left-bottom corner and size, the grid cell length, the
    /// rooms and obstacles inside it, and an optional search area, holes and height limits.
    /// </summary>
    public class AutoRouterSpace
    {
        public Point3<double> LeftBottomPoint { get; set; } = new Point3<double>(0, 0, 0);
        public Point3<double> Size { get; set; } = new Point3<double>(0, 0, 0);
        public double GridLength { get; set; }
        public double GridSize { get => GridLength; set => GridLength = value; }
        public double AngleDeg { get; set; }
        public IEnumerable<AutoRouterRoom> Rooms { get; set; } = new List<AutoRouterRoom>();
        public IEnumerable<Obstacle> Obstacles { get; set; } = new List<Obstacle>();
        public Polygon2D SearchArea { get; set; }
        public List<Polygon2D> Holes { get; set; } = new List<Polygon2D>();
        public double? MinHeight { get; set; }
        public double? MaxHeight { get; set; }

        /// <summary>
        /// A space can be routed when it has a size, a grid length and at least one room.
        /// </summary>
        public bool IsValid => Size != null && Size.X > 0 && Size.Y > 0 && GridLength > 0 && Rooms?.Any() == true;

        public AutoRouterSpace Clone() => this.DeepClone();

        /// <summary>
        /// Turns the rooms, holes, obstacles and search area about the origin by the given angle
        /// (counter-clockwise); the box becomes the box around the turned old box.
        /// </summary>
        public void Rotate(double degrees)
        {
            var angle = Angle.FromDegrees(degrees);
            Polygon2D Turn(Polygon2D p) => p?.Rotate(angle);
            foreach (var room in Rooms ?? Enumerable.Empty<AutoRouterRoom>())
            {
                room.Area = Turn(room.Area);
                room.InnerArea = Turn(room.InnerArea);
                room.Holes = room.Holes?.Select(Turn).ToList();
            }
            foreach (var obstacle in Obstacles ?? Enumerable.Empty<Obstacle>())
            {
                obstacle.Polygon2D = Turn(obstacle.Polygon2D);
            }
            Holes = Holes?.Select(Turn).ToList();
            SearchArea = Turn(SearchArea);

            var box = Turn(new Polygon2D(new Point2D(LeftBottomPoint.X, LeftBottomPoint.Y), new Point2D(LeftBottomPoint.X + Size.X, LeftBottomPoint.Y),
                new Point2D(LeftBottomPoint.X + Size.X, LeftBottomPoint.Y + Size.Y), new Point2D(LeftBottomPoint.X, LeftBottomPoint.Y + Size.Y)));
            var (min, max) = box.GetAxisAlignedBoundingBox();
            LeftBottomPoint = new Point3<double>(min.X, min.Y, LeftBottomPoint.Z);
            Size = new Point3<double>(max.X - min.X, max.Y - min.Y, Size.Z);
        }
    }
}
