/*
 * Combines a room cost with the obstacles found at a position into one cost. Walls add only their
 * highest difficulty, while other obstacles add the sum of theirs. For example, room 2, walls 3
 * and 5, obstacle 4, all factors 1 except wallFactor 2, gives (2 * (5 + 2) + 4) * 1 = 18.
 */
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveRia.Services
{
    public class CostSummer : ICostSummer
    {
        private static double roomCostFactor = 1;

        public double SumCost(double roomCost, List<Obstacle> matchingObstacles, double obstacleCostFactor, double wallFactor, double preferredHeightsFactor)
        {
            // A preferredHeightsFactor below 1 is rejected with an ArgumentException.
            if (preferredHeightsFactor < 1)
            {
                throw new ArgumentException($"The '{preferredHeightsFactor}' should never be smaller than 1. Otherwise will throw of the logic.");
            }

            var walls = matchingObstacles.Where(o => o.Type.IsWall()).ToList();
            var obstacles = matchingObstacles.Where(o => !o.Type.IsWall());

            var normalCellCost = roomCost * roomCostFactor;
            var wallCost = (walls.Count > 0 ? walls.Max(o => o.DifficultyLevel) : 0) * obstacleCostFactor;
            var obstacleCost = obstacles.Sum(o => o.DifficultyLevel) * obstacleCostFactor;

            return (((wallFactor * (wallCost + normalCellCost)) + obstacleCost) * preferredHeightsFactor);
        }
    }
}
