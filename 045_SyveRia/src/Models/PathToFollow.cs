using System.Collections.Generic;
using MathNet.Spatial.Euclidean;

namespace SyveRia.Models
{
    /// <summary>
    /// A routed path that a new route may follow (beside, above or below it).
    /// </summary>
    public class PathToFollow
    {
        public List<Point3D> Path { get; set; } = new List<Point3D>();
    }
}
