/*
 * Turns a route's points into obstacles, lengthening the route ends by a given amount and using
 * pipe size, offset, cost and the detailed grid path.
 */
using System.Collections.Generic;

using MathNet.Spatial.Euclidean;

using SyveRia.Models;
using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces.Piping
{
    public interface IPipeToObstacleMakerService
    {
        List<Obstacle> GetRouteAsObstacles(IEnumerable<Point3<double>> routePts, double extraLengthToRouteEnds,
            double pipeSize, double offset, double cost, List<Int2> detailedPath);
    }
}
