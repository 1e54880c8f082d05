using MathNet.Spatial.Euclidean;

using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Builds a rectangle around points of one cell.
    /// </summary>
    public interface IRoutingAreaService
    {
        /// <summary>
        ///      Creates a rectangle area around the point with <paramref name="size"/>    
        ///      and <paramref name="offset"/>.
        /// </summary>
        /// <param name="points">Points that belong to same cell.</param>
        /// <param name="size">Length from the point to bottom of the rectangle.</param>
        /// <param name="offset">Distance from the point to bottom of the rectangle.</param>
        /// <returns>Routing area.</returns>
        List<Point2D> GetRoutingAreaByPoints(List<Point2D> points, double size, double offset);
    }
}
