/*
 * Turns a path of 3D points into an ordered list of pipework parts. Each consecutive pair of
 * points becomes a straight PipeSegment. A PipeBend is placed before a segment whose direction is
 * not parallel to the direction last recorded. Null, empty or single-point paths yield an empty
 * list.
 */
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.Piping;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Piping;
using MathNet.Spatial.Euclidean;
using MoreLinq;
using System.Collections.Generic;
using System.Linq;

namespace SyveRia.Services.Piping
{
    /// <inheritdoc/>
    public class PointListToPartListService : IPointListToPartListService
    {
        /// <inheritdoc/>
        public List<IPipeworkPart> GetPipeParts(IEnumerable<Point3<double>> pathPts)
        {
            // Null counts as 0 points, so fewer than two points return an empty list.
            if ((pathPts?.Count() ?? 0) <= 1)
                return new List<IPipeworkPart>();

            var lineSegments = pathPts
                .Pairwise((firstPt, secondPt) => new { firstPt, secondPt })
                .ToList();

            // The first segment seeds both the list and the reference direction and never gets a
            // bend in front of it.
            var pipeParts = new List<IPipeworkPart>
            {
                new PipeSegment
                {
                    StartPoint = lineSegments.First().firstPt,
                    EndPoint = lineSegments.First().secondPt,
                }
            };

            // Add bends where the direction changes
            var currentEndPt = lineSegments.First().secondPt.ToPoint3D();
            var currentDir = currentEndPt - lineSegments.First().firstPt.ToPoint3D();
            lineSegments.Skip(1).ForEach(lineSegment =>
            {
                var dir = lineSegment.secondPt.ToPoint3D() - lineSegment.firstPt.ToPoint3D();
                var pipe = new PipeSegment
                {
                    StartPoint = lineSegment.firstPt,
                    EndPoint = lineSegment.secondPt,
                };

                pipeParts.Add(pipe);

                // Tolerance 1e-10 means only effectively parallel directions skip the bend.
                if (!dir.IsParallelTo(currentDir, 1e-10))
                {
                    var bend = new PipeBend(lineSegment.firstPt, currentDir, lineSegment.secondPt, dir);
                    // Inserting at Count-1 places the bend before the pipe just added. For
                    // example, (0,0,0),(1,0,0),(1,1,0) gives pipe, bend at (1,0,0), pipe.
                    pipeParts.Insert(pipeParts.Count - 1, bend);
                    // The direction is only updated when a bend is made.
                    currentDir = dir;
                }

                currentEndPt = lineSegment.secondPt.ToPoint3D();
            });
                
            return pipeParts;
        }
    }
}
