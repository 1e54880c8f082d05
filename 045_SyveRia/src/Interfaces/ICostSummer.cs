/*
 * Combines a room cost, the obstacles matched at a location and three factors into a single cost.
 */
using System.Collections.Generic;

using SyveRia.Models;

namespace SyveRia.Interfaces
{
    public interface ICostSummer
    {
        double SumCost(
            double roomCost,
            List<Obstacle> matchingObstacles,
            double obstacleCostFactor,
            double wallFactor,
            double preferredHeightsFactor);
    }
}
