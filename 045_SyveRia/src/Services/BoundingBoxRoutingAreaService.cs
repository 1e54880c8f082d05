/*
 * Returns the axis-aligned rectangle around a set of points, grown on every side by size plus
 * offset. The corners are given in the order min-min, max-min, max-max, min-max.
 */
namespace SyveRia.Services
{
    using SyveRia.Interfaces;
    using MathNet.Spatial.Euclidean;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class BoundingBoxRoutingAreaService : IRoutingAreaService
    {
        /// <summary>
        /// A null or empty list throws an ArgumentException. Example: points (0,0) and (4,2) with
        /// size 1 and offset 0.5 give (-1.5,-1.5), (5.5,-1.5), (5.5,3.5) and (-1.5,3.5).
        /// </summary>
        public List<Point2D> GetRoutingAreaByPoints(List<Point2D> points, double size, double offset)
        {
            if (points is null || !points.Any())
            {
                throw new ArgumentException("Null/empty list not allowed", nameof(points));
            }

            var minX = points.ElementAt(0).X;
            var minY = points.ElementAt(0).Y;
            var maxX = minX;
            var maxY = minY;

            points.ForEach(pt =>
            {
                minX = pt.X < minX ? pt.X : minX;
                minY = pt.Y < minY ? pt.Y : minY;
                maxX = pt.X > maxX ? pt.X : maxX;
                maxY = pt.Y > maxY ? pt.Y : maxY;
            });

            var offsetSize = size + offset;

            minX -= offsetSize;
            minY -= offsetSize;
            maxX += offsetSize;
            maxY += offsetSize;

            return new List<Point2D>
            {
                new Point2D(minX, minY),
                new Point2D(maxX, minY),
                new Point2D(maxX, maxY),
                new Point2D(minX, maxY)
            };
        }
    }
}
