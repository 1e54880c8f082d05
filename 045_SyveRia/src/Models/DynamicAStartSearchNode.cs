using MathNet.Spatial.Euclidean;
using SyveRia.Interfaces.AStar;
using SyveRia.Models.Geometry;

namespace SyveRia.Models
{
    /// <summary>
    /// A search node of the dynamic-position router: a point with the pipe's running direction and
    /// the normal of its bend plane.
    /// </summary>
    public class DynamicAStartSearchNode : ISpaceGridPosition
    {
        public Point3<int> Point { get; set; }
        public Vector3D Direction { get; set; }
        public Vector3D Normal { get; set; }

        public IGridIndex Position => new GridIndex(Point.X, Point.Y, Point.Z);
    }
}
