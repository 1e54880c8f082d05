using System.Collections.Generic;
using System.Linq;
using SyveRia.Interfaces;
using SyveRia.Models.Geometry;

namespace SyveRia.Models
{
    /// <summary>
    /// The outcome of one shortest-route search: whether a route was found, its cost, the time
    /// spent and the route as pipe parts.
    /// </summary>
    public class ShortestRouteResult
    {
        public bool RouteFound { get; set; }
        public double TotalPathCost { get; set; }
        public double SearchTimeMs { get; set; }
        public double InitTimeMs { get; set; }
        public List<IPipeworkPart> PathParts { get; set; } = new List<IPipeworkPart>();

        /// <summary>
        /// The route's points: the start of each part and the end of the last.
        /// </summary>
        public IEnumerable<Point3<double>> Path
        {
            get
            {
                if (PathParts == null || PathParts.Count == 0) return new List<Point3<double>>();
                return PathParts.Select(p => p.StartPoint).Concat(new[] { PathParts.Last().EndPoint }).ToList();
            }
        }
    }
}
