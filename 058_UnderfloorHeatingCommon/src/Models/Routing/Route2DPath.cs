/*
 * An immutable pairing of a floor path and its cost; the list is kept as passed, so the caller's
 * later changes show in Path.
 */
using System.Collections.Generic;
using MathNet.Spatial.Euclidean;
using UnderfloorHeating.Common.Interfaces.Routing;

namespace UnderfloorHeating.Common.Models.Routing
{
    /// <summary>
    /// A routed floor path with its cost.
    /// </summary>
    public class Route2DPath : IRoute2DPath
    {
        public Route2DPath(double cost, List<Point2D> path)
        {
            Cost = cost;
            Path = path;
        }

        public double Cost { get; }

        public List<Point2D> Path { get; }
    }
}
