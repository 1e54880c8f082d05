/*
 * Compares point paths by position and counts the changes of direction along a path.
 */
using MathNet.Spatial.Euclidean;
using MoreLinq;
using System.Collections.Generic;
using System.Linq;

namespace UfhRoute2DViewer.Services
{
    public static class Helper
    {
        public static bool IsSame(List<Point2D> path1, List<Point2D> path2)
        {
            if (path1 == null && path2 == null)
            {
                return true;
            }
            else if (path1 == null || path2 == null)
            {
                return false;
            }
            else if (path1.Count == path2.Count)
            {
                // Paths of equal length match when every pair of points at the same index lies
                // less than 0.1 apart, so (0,0) against (0,0.05) passes.
                return path1.Select((p, i) => p.DistanceTo(path2.ElementAt(i)) < 0.1).All(isClose => isClose);
            }

            return false;
        }

        public static int GetPathTurnCount(List<Point2D> path)
        {
            if ((path?.Count ?? 0) < 3)
                return 0;

            // Each pair of consecutive points becomes a segment, and each neighbouring pair of
            // segments that are not parallel counts as one turn: (0,0),(1,0),(1,1),(2,1) gives 2.
            return path.Pairwise((p1, p2) => new Line2D(p1, p2)).ToList().Pairwise((s1, s2) => !s1.IsParallelTo(s2)).Count(isTurn => isTurn);
        }
    }
}
