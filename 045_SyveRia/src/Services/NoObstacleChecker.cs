using MathNet.Spatial.Euclidean;
using System.Collections.Generic;
using SyveRia.Models;
using SyveRia.Interfaces;

namespace SyveRia.Services
{
    /// <summary>
    /// The checker of ObstacleCheckerType.None: no obstacle is matched, so cells keep their room
    /// cost.
    /// </summary>
    public class NoObstacleChecker : IObstacleChecker
    {
        public List<Obstacle> GetMatchingObstacles(Polygon2D polygon, Point2D point, double loZ, double hiZ, List<Obstacle> obstacles)
        {
            return new List<Obstacle>();
        }
    }
}
