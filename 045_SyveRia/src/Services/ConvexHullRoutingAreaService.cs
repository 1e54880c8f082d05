/*
 * Builds a 2D routing area around a polyline. Each segment is offset sideways on both sides by
 * size plus offset, and the first and last segments are pushed out past the route ends by the same
 * amount. The convex hull of all those corner points is returned. Segments of 0.1 or shorter are
 * dropped first. If no segment remains but points exist, an axis-aligned square around the first
 * point is returned instead.
 */
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using SyveRia.Interfaces;
using MIConvexHull;
using MoreLinq;
using System.Collections.Generic;
using System.Linq;

namespace SyveRia.Services
{
    /// <inheritdoc />
    public class ConvexHullRoutingAreaService : IRoutingAreaService
    {
        /// <inheritdoc />
        public List<Point2D> GetRoutingAreaByPoints(List<Point2D> points, double size, double offset)
        {
            // Every sideways shift and end extension uses this combined distance; the single-point
            // square below uses size alone.
            var distance = size + offset;

            // Pairwise gives n-1 consecutive pairs, and pairs no longer than 0.1 are removed so
            // that Direction is never taken on a near-zero segment. For example,
            // (0,0),(0,0.05),(5,0) keeps only the segment from (0,0.05) to (5,0).
            var segments = points
                .Pairwise((p1, p2) => new[] { p1, p2 })
                .Where(p => p[0].DistanceTo(p[1]) > 0.1)
                .Select(p => new LineSegment2D(p[0], p[1]))
                .ToList();

            // A single point (or only very short segments) gives a square around the first point
            if (segments.Count == 0 && points.Any())
            {
                // With size 2 and a first point at (10,10), this returns
                // (8,8),(12,8),(12,12),(8,12).
                var firstPoint = points[0];
                return new List<Point2D>
                {
                    new Point2D(firstPoint.X - size, firstPoint.Y - size),
                    new Point2D(firstPoint.X + size, firstPoint.Y - size),
                    new Point2D(firstPoint.X + size, firstPoint.Y + size),
                    new Point2D(firstPoint.X - size, firstPoint.Y + size),
                };
            }

            var outlinePoints = segments
                .SelectMany((segment, index) =>
                {
                    // Direction is a unit vector, so left and right shift exactly distance.
                    var direction = segment.Direction;
                    var left = direction.Rotate(Angle.FromDegrees(90));
                    var right = direction.Rotate(Angle.FromDegrees(-90));

                    // Four corners of a rectangle around the segment; the gaps at joints between
                    // segments are filled later by the hull.
                    var segmentPoints = new List<Point2D>
                    {
                        segment.StartPoint + left * distance,
                        segment.StartPoint + right * distance,
                        segment.EndPoint + left * distance,
                        segment.EndPoint + right * distance,
                    };

                    // Extend the area beyond the start of the first segment
                    if (index == 0)
                    {
                        // Squares off the route start. For a segment from (0,0) to (10,0) with
                        // distance 1, these points are (-1,1) and (-1,-1).
                        segmentPoints.Add(segment.StartPoint + left * distance + direction * -distance);
                        segmentPoints.Add(segment.StartPoint + right * distance + direction * -distance);
                    }

                    // Extend the area beyond the end of the last segment
                    if (index == segments.Count - 1)
                    {
                        // With only one segment, index is both 0 and Count-1, so both end caps are
                        // added.
                        segmentPoints.Add(segment.EndPoint + left * distance + direction * distance);
                        segmentPoints.Add(segment.EndPoint + right * distance + direction * distance);
                    }

                    return segmentPoints;
                })
                .Select(p => new[] { p.X, p.Y })
                .ToList();

            // Because the hull is convex, a bent route also covers the inside of its corners; a
            // 1e-10 tolerance is passed to the hull.
            return ConvexHull.Create2D(outlinePoints, 1e-10).Result
                .Select(p => new Point2D(p.X, p.Y))
                .ToList();
        }
    }
}
