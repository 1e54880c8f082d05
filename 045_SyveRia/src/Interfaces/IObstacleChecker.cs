using System.Collections.Generic;

using MathNet.Spatial.Euclidean;

using SyveRia.Models;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Finds obstacles overlapping an area and a z range.
    /// </summary>
    public interface IObstacleChecker
    {
        /// <summary>
        /// Method returns matching obstacles that exists in area and is inside the hi and lo z values.
        /// </summary>
        /// <param name="polygon"></param>
        /// <param name="point"></param>
        /// <param name="loZ"></param>
        /// <param name="hiZ"></param>
        List<Obstacle> GetMatchingObstacles(Polygon2D nodePolygon2D, Point2D nodeCenterPoint2D, double minimumZ, double maximumZ, List<Obstacle> checkObstacles);
    }

    /// <summary>
    /// Builds the obstacle checker for a given matching mode.
    /// </summary>
    public interface IObstacleCheckerFactory
    {
        IObstacleChecker CreateChecker(Enums.ObstacleCheckerType type);
    }
}
