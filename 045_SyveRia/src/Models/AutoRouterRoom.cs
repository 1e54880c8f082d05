using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Models.Geometry;

namespace SyveRia.Models
{
    /// <summary>
    /// A room of the routing space: its floor outline (as points and as a polygon, kept in step),
    /// holes, routing cost and the route types it accepts.
    /// </summary>
    public class AutoRouterRoom
    {
        private Point2<double>[] _areaPoints = new Point2<double>[0];
        private Polygon2D _area;

        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public double Cost { get; set; } = 1;
        public double Z { get; set; }
        public double Height { get; set; }
        public Point3D TextPoint3D { get; set; }
        public RouteType RouteTypeConstrain { get; set; }
        public List<Polygon2D> Holes { get; set; } = new List<Polygon2D>();
        public Polygon2D InnerArea { get; set; }

        public Point2<double>[] AreaPoints
        {
            get => _areaPoints;
            set
            {
                _areaPoints = value ?? new Point2<double>[0];
                _area = null;
            }
        }

        public Polygon2D Area
        {
            get => _area ?? (_areaPoints.Length > 0 ? _area = new Polygon2D(_areaPoints.Select(p => new Point2D(p.X, p.Y))) : null);
            set
            {
                _areaPoints = value?.Vertices.Select(v => new Point2<double>(v.X, v.Y)).ToArray() ?? new Point2<double>[0];
                _area = value;
            }
        }
    }
}
