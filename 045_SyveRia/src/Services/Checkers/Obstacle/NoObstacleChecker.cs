using System.Collections.Generic;
using MathNet.Spatial.Euclidean;
using SyveRia.Interfaces;

namespace SyveRia.Services.Checkers.Obstacle
{
    /// <summary>
    /// The checker of routes made with no obstacle checks: no obstacle ever matches a cell.
    /// </summary>
    public class NoObstacleChecker : IObstacleChecker
    {
        public List<Models.Obstacle> GetMatchingObstacles(Polygon2D nodePolygon2D, Point2D nodeCenterPoint2D, double minimumZ, double maximumZ,
            List<Models.Obstacle> checkObstacles) => new List<Models.Obstacle>();
    }
}
