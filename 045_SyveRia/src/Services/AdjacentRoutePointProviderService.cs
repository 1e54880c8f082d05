/*
 * Computes, for each point of a grid route, a point offset sideways by dist, giving a parallel
 * route. Directions are taken from a finer list of detail points when one is given, and from the
 * route itself otherwise. At inner turning points the offset is applied twice, once for each
 * adjoining direction, so the parallel route meets at the corner.
 */
namespace SyveRia.Services
{
    using SyveRia.Interfaces;
    using SyveRia.Models.Geometry;
    using MathNet.Spatial;
    using MathNet.Spatial.Euclidean;
    using MathNet.Spatial.Units;
    using MoreLinq.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class AdjacentRoutePointProviderService : IAdjacentRoutePointProviderService
    {
        private readonly ILineGeometryService _lineGeometryService;
        public AdjacentRoutePointProviderService(ILineGeometryService lineGeometryService)
        {
            _lineGeometryService = lineGeometryService;
        }

        /// <summary>
        /// Each route point must be found in refDetailPoints by IndexOf. A miss gives -1, and
        /// ElementAt then throws for an index out of range. The last point needs a detail point
        /// before it, and every other point needs one after it.
        /// </summary>
        public List<Int2> GetAdjacentPoints(List<Int2> refPoints, List<Int2> refDetailPoints, bool onLeft, double dist)
        {
            var lastIndex = refPoints.Count - 1;

            if (refDetailPoints is null || !refDetailPoints.Any())
            {
                refDetailPoints = refPoints;
            }

            return refPoints.Select((Int2 radPt, int index) =>
            {
                var adjPoint = new Point2D();
                var detailPointIndex = refDetailPoints.IndexOf(radPt);

                // convert the route point to a Point2D for easier calculation
                var radPt2D = new Point2D(radPt.X, radPt.Y);

                if (index == lastIndex)
                {
                    var prevDetailPt = refDetailPoints.ElementAt(detailPointIndex - 1);
                    var prevDetailPt2D = new Point2D(prevDetailPt.X, prevDetailPt.Y);
                    var detailDir2 = (radPt2D - prevDetailPt2D).Normalize();
                    // The last point has no following direction, so it is offset using its
                    // incoming direction only.
                    adjPoint = _lineGeometryService.GetPointBesidesOf(radPt2D, detailDir2, onLeft, dist);

                }
                else
                {
                    var nextDetailPt = refDetailPoints.ElementAt(detailPointIndex + 1);
                    var detailDir1 = (new Point2D(nextDetailPt.X, nextDetailPt.Y) - radPt2D).Normalize();
                    // With onLeft, GetPointBesidesOf rotates the direction by +90°. For example,
                    // (5,0) with direction (1,0) and dist 2 moves to (5,2).
                    adjPoint = _lineGeometryService.GetPointBesidesOf(radPt2D, detailDir1, onLeft, dist);

                    if (index != 0)
                    {
                        var prevDetailPt = refDetailPoints.ElementAt(detailPointIndex - 1);
                        var prevDetailPt2D = new Point2D(prevDetailPt.X, prevDetailPt.Y);
                        var detailDir2 = (radPt2D - prevDetailPt2D).Normalize();

                        // if prev dir is collinear to the current dir, nothing to modify
                        if (!detailDir2.IsParallelTo(detailDir1))
                        {
                            adjPoint = _lineGeometryService.GetPointBesidesOf(adjPoint, detailDir2, onLeft, dist);
                        }
                    }

                }

                // The casts truncate toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
                return new Int2((int)adjPoint.X, (int)adjPoint.Y);
            }).ToList();
        }
    }
}
