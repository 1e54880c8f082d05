/*
 * Keeps the obstacles whose outline contains the point or intersects the polygon, and whose Z
 * range overlaps loZ..hiZ. A null polygon limits the match to the point test. The Z test runs both
 * ways: the query range against the obstacle's range, and the obstacle's range against the query.
 */
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Utils.MathNet;

namespace SyveRia.Services.Checkers.Obstacle
{
  public class ObstacleCombinedPointAndPolygonChecker : IObstacleChecker
  {
    public List<Models.Obstacle> GetMatchingObstacles(Polygon2D polygon, Point2D point, double loZ, double hiZ,
      List<Models.Obstacle> obstacles)
    {
      return obstacles.Where(obstacle => (obstacle.Polygon2D.EnclosesPoint(point)
                                           || polygon != null && obstacle.Polygon2D.PolygonsIntersect(polygon))
                                         && (loZ.IsInRange(hiZ, obstacle.LoZ, obstacle.HiZ) || obstacle.LoZ.IsInRange(obstacle.HiZ, loZ, hiZ)))
        .ToList();
    }
  }
}
