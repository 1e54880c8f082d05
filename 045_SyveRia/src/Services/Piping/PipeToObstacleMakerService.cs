/*
 * Converts a 3D route into obstacles. The route is first extended at both ends along its
 * end-segment directions by a given length. The points are then converted to Point3D and handed to
 * the injected reference path obstacle maker together with pipe size, offset and cost. Building
 * the extended points needs at least two route points, since the second and second-to-last points
 * are read.
 */
using SyveRia.Extensions;
using SyveRia.Interfaces.Piping;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using MathNet.Spatial.Euclidean;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Interfaces;

namespace SyveRia.Services.Piping
{
    /// <inheritdoc />
    public class PipeToObstacleMakerService : IPipeToObstacleMakerService
    {
        /// <summary>
        /// Holds the reference path obstacle maker
        /// </summary>
        private readonly IReferencePathObstacleMaker _referencePathObstacleMaker;

        /// <summary>
        /// Initializes a new instance of the <see cref="PipeToObstacleMakerService" /> class.
        /// </summary>
        /// <param name="referencePathObstacleMaker"></param>
        public PipeToObstacleMakerService(IReferencePathObstacleMaker referencePathObstacleMaker)
        {
            // Used by GetRouteAsObstacles; this class only forwards to it.
            _referencePathObstacleMaker = referencePathObstacleMaker;
        }

        /// <inheritdoc />
        public List<Obstacle> GetRouteAsObstacles(IEnumerable<Point3<double>> routePts, double extraLengthToRouteEnds, double pipeSize, double offset, double cost, List<Int2> detailedPath)
        {
            // The route is extended at both ends by extraLengthToRouteEnds before building obstacles.
            var obstaclePts = GetRouteObstaclePoints(routePts, extraLengthToRouteEnds);
            // The path is given a value of 0 for its third parameter.
            return _referencePathObstacleMaker.GetPathAsObstacles(obstaclePts.Select(pt => new Point3D(pt.X, pt.Y, pt.Z)), pipeSize, 0, offset, cost);
        }

        /// <summary>
        /// Returns the route points with one point prepended and one appended, so the count is n+2.
        /// </summary>
        private List<Point3<double>> GetRouteObstaclePoints(IEnumerable<Point3<double>> routePts, double extraLengthToRouteEnds)
        {
            // Inserting into this list leaves the caller's sequence unchanged; routePts itself is
            // enumerated again below.
            var pts = routePts.ToList();

            var startPt = routePts.First().ToPoint3D();
            // Points from the second point back to the start, so the new point lies outward. If
            // the first two points coincide, the vector stays zero and the prepended point equals
            // the start. For example, start (0,0,0), second (2,0,0) and extra length 1 give
            // (-1,0,0).
            var firstLineSegmentDirection = (startPt - routePts.ElementAt(1).ToPoint3D());
            if (firstLineSegmentDirection.Length != 0)
                firstLineSegmentDirection = firstLineSegmentDirection.Normalize().ToVector3D();

            var prependedPt = startPt + extraLengthToRouteEnds * firstLineSegmentDirection;
            pts.Insert(0, new Point3<double>(prependedPt.X, prependedPt.Y, prependedPt.Z));

            var endPt = routePts.Last().ToPoint3D();
            // Runs from the second-to-last point to the last, i.e. outward. For example, (3,0,0)
            // to (5,0,0) with extra length 1 appends (6,0,0).
            var lastLineSegmentDirection = (endPt - routePts.ElementAt(routePts.Count() - 2).ToPoint3D()).Normalize();
            var extendToPt = endPt + extraLengthToRouteEnds * lastLineSegmentDirection;
            pts.Add(new Point3<double>(extendToPt.X, extendToPt.Y, extendToPt.Z));

            return pts;
        }
    }
}
