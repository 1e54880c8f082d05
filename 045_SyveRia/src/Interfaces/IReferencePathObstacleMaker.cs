/*
 * Turns paths to follow into obstacles sized by pipe size, distance and offset. One method takes
 * many paths and the other takes a single path; both default the cost to 10.0.
 */
using MathNet.Spatial.Euclidean;

using SyveRia.Models;

using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    public interface IReferencePathObstacleMaker
    {
        List<Obstacle> GetAsObstacles(IEnumerable<IEnumerable<Point3D>> pathsToFollow, double pipeSize, double distFromObstacle, double obstacleOffset, double cost = 10.0);
        List<Obstacle> GetPathAsObstacles(IEnumerable<Point3D> pathToFollow, double pipeSize, double distFromObstacle, double obstacleOffset, double cost = 10.0);
    }
}
