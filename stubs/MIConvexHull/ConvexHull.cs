// Stand-in for MIConvexHull's 2D convex hull (ConvexHull.Create2D); the hull is computed by MathNet.Spatial.
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;

namespace MIConvexHull
{
    public class DefaultVertex2D
    {
        public DefaultVertex2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    public class ConvexHullCreationResult<TVertex>
    {
        public ConvexHullCreationResult(IList<TVertex> result)
        {
            Result = result;
        }

        public IList<TVertex> Result { get; }
    }

    public static class ConvexHull
    {
        /// <summary>The hull points of the given (x, y) points; fewer than three points give an empty hull.</summary>
        public static ConvexHullCreationResult<DefaultVertex2D> Create2D(IList<double[]> data, double tolerance)
        {
            var points = data.Select(p => new Point2D(p[0], p[1])).ToList();
            if (points.Count < 3) return new ConvexHullCreationResult<DefaultVertex2D>(new List<DefaultVertex2D>());
            var hull = Polygon2D.GetConvexHullFromPoints(points, false);
            return new ConvexHullCreationResult<DefaultVertex2D>(hull.Vertices.Select(v => new DefaultVertex2D(v.X, v.Y)).ToList());
        }
    }
}
