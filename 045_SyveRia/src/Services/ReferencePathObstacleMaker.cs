using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Utils.MathNet;
using MoreLinq;

namespace SyveRia.Services
{
    /// <summary>
    /// Class for converting reference paths into obstacles used for mirror system
    /// </summary>
    public class ReferencePathObstacleMaker : IReferencePathObstacleMaker
    {
        /// <summary>
        /// Method converts reference paths into obstacles
        /// </summary>
        /// <param name="pathsToFollow">Paths to convert</param>
        /// <param name="pipeSize">Size of pipes</param>
        /// <param name="distFromObstacle">Distance from obstacle</param>
        /// <param name="obstacleOffset">Obstacle offset</param>
        public List<Obstacle> GetAsObstacles(IEnumerable<IEnumerable<Point3D>> pathsToFollow, double pipeSize, double distFromObstacle, double obstacleOffset, double cost = 10d)
        {
            var obstacles = new List<Obstacle>();

            pathsToFollow?.Where(path => path?.Any() == true)
                          .ForEach(path =>
            {
                // Obstacles from every non-empty path are collected into one flat list, in path
                // order.
                obstacles = obstacles.Concat(GetPathAsObstacles(path, pipeSize, distFromObstacle, obstacleOffset, cost))
                    .ToList();
            });

            return obstacles;
        }

        /// <summary>
        /// Method converts reference path into obstacles
        /// </summary>
        /// <param name="pathToFollow">Path to convert</param>
        /// <param name="pipeSize">Size of pipe</param>
        /// <param name="distFromObstacle">Distance from obstacle</param>
        /// <param name="obstacleOffset">Obstacle offset</param>
        public List<Obstacle> GetPathAsObstacles(IEnumerable<Point3D> pathToFollow, double pipeSize, double distFromObstacle, double obstacleOffset, double cost = 10d)
        {
            // A null path yields no obstacles rather than an exception.
            if (pathToFollow == null)
                return new List<Obstacle>();

            // Consecutive points closer than 0.01 are skipped, since a zero-length segment cannot
            // form a pipe polygon; despite the name, a genuinely vertical run with distinct Z is
            // not skipped here.
            var obstacles = pathToFollow
                .Pairwise((pt1, pt2) => new
                {
                    IsVertical = (pt1.DistanceTo(pt2) < 0.01),
                    Pt1 = pt1,
                    Pt2 = pt2
                })
                .Where(i => !i.IsVertical)
                .Select(i => GeometryHelpers.GetPipeSegmentAsPolygon(i.Pt1, i.Pt2, pipeSize)) // Create pipe segments from points
                .Select(info => Obstacle.FromPolygon(info.polygon, ObstacleType.Pipe, info.zUpper, info.zLower, cost)) // and convert them to obstacles
                .Select(obstacle => obstacle.GetOffsettedObstacle(obstacleOffset)) // expand obstacle
                .ToList();

            // Each obstacle is widened by obstacleOffset after conversion, so clearance is added
            // on top of the pipe footprint.
            return obstacles;
        }
    }
}
