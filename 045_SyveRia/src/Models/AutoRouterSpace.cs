using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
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
    }
}
