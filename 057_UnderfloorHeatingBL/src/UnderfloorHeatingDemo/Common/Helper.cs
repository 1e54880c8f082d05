/*
 * Compares paths and counts their turns. Two paths match when both are null, or when both have
 * equal length and each pair of points at the same index lies less than 0.1 apart.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Models.Grid;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnderfloorHeatingDemo.Common
{
    public static class Helper
    {
        public static bool IsSame(List<GridCell> path1 , List<GridCell> path2)
        {
            if(path1 == null && path2 == null) { return true; }
            // XOR holds when exactly one list is null, so the two paths differ.
            if (path1 == null ^ path2 == null) { return false; }

            if(path1.Count == path2.Count)
            {
                // The comparison goes index by index, so a reversed copy of a path does not match.
                return path1.Select((p,i)=> 
                        p.Point.Value.DistanceTo  (path2.ElementAt(i).Point.Value)< 0.1).
                    All(isClose => isClose);
            }

            return false;
        }

        public static bool IsSame(List<Point2D> path1 , List<Point2D> path2)
        {
            if(path1 == null && path2 == null) { return true; }
            if (path1 == null ^ path2 == null) { return false; }

            if(path1.Count == path2.Count)
            {
                return path1.Select((p,i)=> 
                        p.DistanceTo  (path2.ElementAt(i))< 0.1).
                    All(isClose => isClose);
            }

            return false;
        }

        public static int GetPathTurnCount(List<Point2D> path)
        {
            // With fewer than three points there is at most one segment, so no turn can occur; a
            // null path counts as zero points.
            if ((path?.Count ?? 0) < 3)
            {
                return 0;
            }

            var lines = path.Pairwise((p1, p2) => new Line2D(p1, p2)).ToList();

            // Each adjacent pair of segments that are not parallel counts as one turn. For
            // example, (0,0),(1,0),(1,1),(2,1) gives three segments and two non-parallel pairs, so
            // the result is 2.
            return lines.Pairwise((s1,s2)=> s1.IsParallelTo(s2)).Count(isParallel => !isParallel); // if the pairs are not parallel: that means there was a turn
        }





    }
}
