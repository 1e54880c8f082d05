using MathNet.Spatial.Euclidean;

using System.Collections.Generic;

using SyveRia.Models;
using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Step cost for dynamic positions; also returns the factor so callers can reuse it.
    /// </summary>
    public interface IDynamicCostCalculator
    {
        /// <summary>
        /// Get cost of moving to position.
        /// </summary>
        /// <param name="to">Position to go to.</param>
        /// <param name="from">Position to will go from.</param>
        /// <param name="space">Relevant space.</param>
        /// <param name="options">Routing options.</param>
        /// <param name="obstacles">Relevant obstacles.</param>
        /// <returns></returns>
        (double cost, double difficultyLevel) GetToPositionCost(Point3<int> to, Point3<int> from, AutoRouterSpace space, McRoutingOptions options, List<(Obstacle obstacle, Polygon2D polygon2D, double minZ, double maxZ)> obstacles);
    }
}
