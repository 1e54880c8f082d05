/*
 * Keeps the obstacles whose footprint intersects the given polygon and whose vertical span matches
 * [loZ, hiZ]. The point argument is not read.
 */
using SyveRia.Models;
using SyveRia.Utils.MathNet;
using MathNet.Spatial.Euclidean;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Interfaces;

namespace SyveRia.Services
{
    public class ObstaclePolygonIntersectChecker : IObstacleChecker
    {
        public List<Obstacle> GetMatchingObstacles(Polygon2D polygon, Point2D point, double loZ, double hiZ, List<Obstacle> obstacles)
        {
            // IsInRange is tried in both argument orders, so the result does not depend on which
            // span is passed first.
            return obstacles.Where(obstacle =>
                        GeometryHelpers.PolygonsIntersect(obstacle.Polygon2D, polygon) &&
                        (GeometryHelpers.IsInRange(loZ, hiZ, obstacle.LoZ, obstacle.HiZ) ||
                            GeometryHelpers.IsInRange(obstacle.LoZ, obstacle.HiZ, loZ, hiZ))).ToList();
        }
    }
}
