/*
 * Drops each point equal to the one before it and keeps the first. Repeats that are not adjacent
 * stay. Example: A, A, B, A becomes A, B, A.
 */
using MathNet.Spatial.Euclidean;
using System.Collections.Generic;
using System.Linq;

namespace UnderfloorHeatingDemo.Common
{
    public static class PointListHelpers
    {
        public static List<Point3D> WithoutAdjacentDuplicates(List<Point3D> points)
        {
            return points.Where((p, i) => i == 0 || p != points.ElementAt(i - 1))
                .ToList();
        }
    }
}
