using System.Linq;
using MathNet.Spatial.Euclidean;

namespace SyveRia.Extensions
{
    public static class Polygon2DExtensions
    {
        /// <summary>The lowest and highest corner of the box around the polygon.</summary>
        public static (Point2D min, Point2D max) GetAxisAlignedBoundingBox(this Polygon2D polygon)
        {
            var vertices = polygon.Vertices.ToList();
            return (new Point2D(vertices.Min(v => v.X), vertices.Min(v => v.Y)), new Point2D(vertices.Max(v => v.X), vertices.Max(v => v.Y)));
        }
    }
}
