/*
 * Keeps the obstacles whose footprint encloses the given point and whose vertical span matches
 * [loZ, hiZ]. The polygon argument is not read.
 */
using MathNet.Spatial.Euclidean;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Models;
using SyveRia.Utils.MathNet;
using SyveRia.Interfaces;

namespace SyveRia.Services
{
    public class ObstaclePointInPolygonChecker: IObstacleChecker
    {
        public List<Obstacle> GetMatchingObstacles(Polygon2D polygon, Point2D point, double loZ, double hiZ, List<Obstacle> obstacles)
        {
            // IsInRange is tried in both argument orders, so the result does not depend on which
            // span is passed first.
            return obstacles.Where(obstacle =>
                       obstacle.Polygon2D.EnclosesPoint(point) &&
                       (GeometryHelpers.IsInRange(loZ, hiZ, obstacle.LoZ, obstacle.HiZ) ||
                        GeometryHelpers.IsInRange(obstacle.LoZ, obstacle.HiZ, loZ, hiZ))).ToList();
        }
    }
}
