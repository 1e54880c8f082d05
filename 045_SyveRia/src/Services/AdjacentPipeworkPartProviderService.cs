/*
 * Builds a pipe run that runs parallel to the segments of a reference run, offset sideways by
 * dist, with bends inserted where the offset run changes direction. GetAdjacentParts walks the
 * reference segments in order through one SelectMany lambda whose captured lastPart carries the
 * previously emitted offset segment into the next step, so each segment is chained to the end of
 * the one before. Side offsets come from ILineGeometryService.GetPointBesidesOf, which moves along
 * the cross product of the pipe direction and a normal. RouteNormal picks that normal at direction
 * changes.
 */
namespace SyveRia.Services
{
    using SyveRia.Enums;
    using SyveRia.Extensions;
    using SyveRia.Interfaces;
    using SyveRia.Interfaces.Piping;
    using SyveRia.Models;
    using SyveRia.Models.Piping;
    using MathNet.Spatial.Euclidean;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class AdjacentPipeworkPartProviderService : IAdjacentPipeworkPartProviderService
    {
        private readonly ILineGeometryService _lineGeometryService;

        public AdjacentPipeworkPartProviderService(ILineGeometryService lineGeometryService,
            IPointListToPartListService pointListToPartListService)
        {
            _lineGeometryService = lineGeometryService;
        }

        /// <summary>
        /// Non-segment parts in refParts are ignored, and an ArgumentException is thrown if no
        /// segment remains. The result holds only new PipeSegment and PipeBend objects.
        /// </summary>
        public List<IPipeworkPart> GetAdjacentParts(List<IPipeworkPart> refParts, bool onLeft, double dist)
        {
            PipeSegment lastPart = null;
            var refSegments = refParts.Where((refPart) => refPart.Type == PipeworkPartType.Segment).ToList();
            if (!refSegments.Any())
            {
                throw new ArgumentException("At least one segment should be in the given list", nameof(refParts));
            }

            var lastIndex = refSegments.Count - 1;
            var nextIndex = 0;

            // SelectMany runs the lambda once per segment, in order, and concatenates what each
            // call returns. lastPart and nextIndex live outside the lambda, so the result depends
            // on that order.
            return refSegments.SelectMany((IPipeworkPart refPart, int index) =>
            {
                var parts = new List<IPipeworkPart>();
                if (nextIndex > index)
                {
                    return parts;
                }
                var refPipeDir = refPart.Direction;
                // The normal must not be parallel to the pipe, or the cross product inside
                // GetPointBesidesOf would vanish. Vertical pipes therefore use Y, and all others
                // use Z. For a pipe along X with normal Z, X×Z = (0,-1,0), and onLeft negates this
                // to +Y.
                var refNormalDir = refPipeDir.IsParallelTo(UnitVector3D.ZAxis) ? UnitVector3D.YAxis : UnitVector3D.ZAxis;
                var segmentEndPtInWCS = refPart.EndPoint.ToPoint3D();

                Point3D startPtInWCS;
                Point3D endPtInWCS;

                // This branch is taken only when exactly one segment exists. Both ends are offset
                // directly and no bend is possible.
                if (nextIndex == 0 && lastIndex == 0)
                {
                    startPtInWCS = _lineGeometryService.GetPointBesidesOf(refPart.StartPoint.ToPoint3D(), refPipeDir, refNormalDir, onLeft, dist);
                    endPtInWCS = _lineGeometryService.GetPointBesidesOf(segmentEndPtInWCS, refPipeDir, refNormalDir, onLeft, dist);
                    parts.Add(new PipeSegment
                    {
                        StartPoint = startPtInWCS.ToPoint3(),
                        EndPoint = endPtInWCS.ToPoint3()
                    });

                    return parts;
                }

                nextIndex = index + 1;

                // Starting from the previous offset segment's end keeps the run connected, so the
                // side offset is applied only to the end point.
                if (lastPart != null && lastPart.Lenght > 0)
                {
                    refNormalDir = RouteNormal(refPipeDir, lastPart.Direction);
                    startPtInWCS = lastPart.EndPoint.ToPoint3D();
                }
                else
                {
                    startPtInWCS = _lineGeometryService.GetPointBesidesOf(refPart.StartPoint.ToPoint3D(), refPipeDir, refNormalDir, onLeft, dist);
                }

                endPtInWCS = _lineGeometryService.GetPointBesidesOf(segmentEndPtInWCS, refPipeDir, refNormalDir, onLeft, dist);

                var lastSegment = (index == lastIndex);
                if (!lastSegment)
                {
                    var nextPipeDirection = refSegments.ElementAt(index + 1).Direction;
                    if (!refPipeDir.IsParallelTo(nextPipeDirection))
                    {
                        // At a turn, the end is also pulled in along the next segment's offset so
                        // that the two legs meet at the corner. Example: take (0,0,0)→(10,0,0)
                        // followed by a leg along Y, with dist 1 and onLeft. The end offsets to
                        // (10,1,0), RouteNormal(Y, X) returns Z, and Y×Z negated is (-1,0,0), so
                        // the end becomes (9,1,0).
                        var normalToNextDirection = RouteNormal(nextPipeDirection, refPipeDir);
                        endPtInWCS = _lineGeometryService.GetPointBesidesOf(endPtInWCS, nextPipeDirection, normalToNextDirection, onLeft, dist);
                        // If the corner adjustment folds the segment to almost zero length,
                        // nothing is emitted and lastPart stays unchanged. The next segment then
                        // chains from the older one.
                        if (startPtInWCS.DistanceTo(endPtInWCS) < 0.001)
                        {
                            // current segment has negative length, skip it
                            return parts;
                        }
                    }
                }
                else if (lastSegment && (startPtInWCS.DistanceTo(endPtInWCS) < 0.01))
                {
                    // A final segment that has collapsed to under 0.01 is stretched 10 units along
                    // its own direction.
                    endPtInWCS = endPtInWCS.Move(refPipeDir.ToVector3D().ScaleBy(10));
                }

                if (lastPart != null && lastPart.Lenght > 0)
                {
                    // A bend is added only when the direction differs from the previous segment's.
                    // It joins the previous end to this segment's end point.
                    if (!lastPart.Direction.IsParallelTo(refPipeDir) || !lastPart.Direction.Equals(refPipeDir))
                    {
                        var bend = new PipeBend(lastPart.EndPoint, lastPart.Direction, endPtInWCS.ToPoint3(), refPipeDir);
                        parts.Add(bend);
                    }
                }

                var segment = new PipeSegment
                {
                    StartPoint = startPtInWCS.ToPoint3(),
                    EndPoint = endPtInWCS.ToPoint3()
                };
                parts.Add(segment);

                // Only segments become lastPart. Bends never do.
                lastPart = segment;
                return parts;
            }).ToList();
        }

        /// <summary>
        /// Returns Z whenever currentDir is horizontal. Otherwise it derives a normal from the
        /// plane of the two directions, and it throws if they are parallel, because their cross
        /// product would be zero.
        /// </summary>
        private UnitVector3D RouteNormal(UnitVector3D currentDir, UnitVector3D prevDir)
        {
            var zAxis = UnitVector3D.Create(0, 0, 1, double.PositiveInfinity);
            if (zAxis.IsPerpendicularTo(currentDir))
            {
                return zAxis;
            }
            if (currentDir.IsParallelTo(prevDir))
            {
                throw new InvalidOperationException("The current and the previous directions cannot be parallel");
            }

            // currentDir × (−prevDir) is perpendicular to both directions. It is then either
            // negated directly or crossed with currentDir again to obtain the in-plane normal.
            var arbitraryPerpendicularDir = currentDir.CrossProduct(prevDir.Negate());
            if (prevDir.IsParallelTo(zAxis))
            {
                var yAxis = currentDir.CrossProduct(arbitraryPerpendicularDir);
                return yAxis.Negate();
            }
            if ((prevDir.CrossProduct(zAxis)).IsPerpendicularTo(currentDir))
            {
                var yAxis = currentDir.CrossProduct(arbitraryPerpendicularDir);
                return yAxis.Negate();
            }
            return arbitraryPerpendicularDir.Negate();
        }
    }
}
