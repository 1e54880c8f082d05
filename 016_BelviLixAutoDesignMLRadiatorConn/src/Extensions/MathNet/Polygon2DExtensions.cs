/*
 * Estimates a polygon's area by fanning triangles from the mean of its vertices to each edge and
 * summing their Heron's-formula areas. Every triangle adds a non-negative amount, so the sum
 * equals the true area when each edge is seen from the mean point without overlap.
 */
using MathNet.Spatial.Euclidean;
using System;
using System.Linq;

namespace BelviLix.AutoDesign.ML.RadiatorConnections.Score.Extensions.MathNet
{
    static class Polygon2DExtensions
    {
        public static double GetAreaQuickAndDirty(this Polygon2D polygon)
        {
            // https://stackoverflow.com/a/44684617

            Int32 N = polygon.VertexCount;
            // With no vertices this divides by zero and gives a NaN centre, but the loop never
            // runs and zero is returned.
            Point2D c = new Point2D(polygon.Vertices.Sum(v => v.X) / N, polygon.Vertices.Sum(v => v.Y) / N);

            var area = 0.0;
            var isFirst = true;
            var prevPoint = c;

            foreach (var point in polygon.Vertices)
            {
                if (isFirst)
                {
                    isFirst = false;
                    prevPoint = point;
                    continue;
                }

                var size = CalculateTriangleSize(prevPoint, point, c);
                area += size;

                prevPoint = point;
            }

            // Closes the ring by adding the triangle on the edge from the last vertex back to the
            // first.
            if (!isFirst)
                area += CalculateTriangleSize(prevPoint, polygon.Vertices.First(), c);

            return area;
        }

        /// <summary>
        /// Applies Heron's formula to the three side lengths: sides 3, 4 and 5 give a
        /// half-perimeter of 6 and an area of sqrt(6·3·2·1) = 6.
        /// </summary>
        private static double CalculateTriangleSize(Point2D a, Point2D b, Point2D c)
        {
            var ab = b - a;
            var ac = c - a;
            var bc = c - b;
            var ab_ = Math.Sqrt(ab.X * ab.X + ab.Y * ab.Y);
            var ac_ = Math.Sqrt(ac.X * ac.X + ac.Y * ac.Y);
            var bc_ = Math.Sqrt(bc.X * bc.X + bc.Y * bc.Y);
            var ss = (ab_ + ac_ + bc_) / 2;
            return Math.Sqrt(ss * (ss - ab_) * (ss - ac_) * (ss - bc_));
        }

    }
}
