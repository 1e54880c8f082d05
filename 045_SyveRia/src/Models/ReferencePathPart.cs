using System.Collections.Generic;
using MathNet.Spatial.Euclidean;

namespace SyveRia.Models
{
    /// <summary>
    /// A routed path, or a guide line, that a new route may follow (beside, above or below it).
    /// </summary>
    public class ReferencePathPart
    {
        public ReferencePathPart()
        {
        }

        public ReferencePathPart(List<Point3D> path)
        {
            Path = path;
        }

        public List<Point3D> Path { get; set; } = new List<Point3D>();
    }
}
