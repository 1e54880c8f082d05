using MathNet.Spatial.Euclidean;

using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Keeps only the points needed to preserve the route shape.
    /// </summary>
    public interface IRoute2DSimplifier
    {
        /// <summary>
        ///      Simplifies the route leaving only neccessary points left.
        /// </summary>
        /// <param name="route"></param>
        /// <returns>Simplified route.</returns>
        List<Point2D> SimplifyRoute(List<Point2D> route);
    }
}
