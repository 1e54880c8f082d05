using System.Collections.Generic;

using MathNet.Spatial.Euclidean;

using SyveRia.Extensions;
using SyveRia.Interfaces.AStar;
using SyveRia.Models;
using SyveRia.Services.Checkers.Obstacle;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Factors that make cells near walls cheaper when walls are preferred.
    /// </summary>
    public interface IWallFactorCalculator
    {
        /// <summary>
        /// Calculates wall distance factor for the room using preference <paramref name="preferWalls"/>.
        /// </summary>
        /// <param name="room">Room to check distance from.</param>
        /// <param name="point">Point to check distance from.</param>
        /// <param name="preferWalls">Preference to reduce factor near walls.</param>
        /// <param name="preferWallsFactor">Preference to reduce factor near walls.</param>
        /// <param name="wallAreaDepth">Area depth near walls where the <paramref name="preferWallsFactor"/> is used.</param>
        /// <param name="minPercentage">Min percentage from the base factor of the point.</param>
        /// <param name="wallChecker">Method defines checker logic, when a point is near to the wall.</param>
        /// <returns>New factor. Will be 1 if point is not near the walls check distance defined.</returns>
        double CalculateRoomFactor(
            AutoRouterRoom room,
            Point2D point,
            bool preferWalls,
            double preferWallsFactor,
            double wallAreaDepth,
            double minPercentage,
            McRoutingOptions.NearWallChecker wallChecker);

        /// <summary>
        /// Obstacle version; matching obstacles are also returned for reuse in cost summing.
        /// </summary>
        double CalculateObstacleFactor(
            SpaceGrid space,
            IGridIndex index,
            double cellLoZ,
            double cellHiZ,
            double distanceToWall,
            bool preferWalls,
            double preferWallsFactor,
            double wallDiscountAreaDepth,
            double minPercentage,
            McRoutingOptions.NearWallChecker wallChecker,
            ObstacleCombinedPointAndPolygonChecker combinedChecker,
            List<Obstacle> allObstacles,
            out List<Obstacle> matchingObstacles);
    }
}
