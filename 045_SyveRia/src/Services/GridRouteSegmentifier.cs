/*
 * Breaks a route of grid corner points into straight, axis-aligned segments. Each segment records
 * its endpoints, Manhattan length, the indices of its endpoints in the route, a unit direction and
 * every grid cell it covers, endpoints included.
 */
namespace SyveRia.Services
{
    using SyveRia.Interfaces;
    using SyveRia.Models.Geometry;
    using MoreLinq;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class GridRouteSegmentifier : IGridRouteSegmentifier
    {
        public List<(
            Int2 Start,
            Int2 End,
            int Length,
            int StartSegmentNode,
            int EndSegmentNode,
            Int2 Dir,
            List<Int2> RouteCells
        )> Segmentify(List<Int2> route)
        {
            // Pairwise pairs each point with the next one. IndexOf returns the first occurrence,
            // so repeated points give that earlier index. The XOR filter keeps only moves along
            // exactly one axis, which drops diagonal steps and repeated points.
            return route.Pairwise((c1, c2) => (c1, c2, Math.Abs(c1.X - c2.X) + Math.Abs(c1.Y - c2.Y), route.IndexOf(c1), route.IndexOf(c2), (c2.X - c1.X, c2.Y - c1.Y))).Where(i => (i.Item6.Item1 == 0) ^ (i.Item6.Item2 == 0)).Select(i =>
                    {
                        // Reducing each delta to -1, 0 or 1 gives a unit step. For example, a
                        // delta of (0,-4) becomes (0,-1).
                        Int2 dir = new Int2(i.Item6.Item1 != 0 ? i.Item6.Item1 / Math.Abs(i.Item6.Item1) : 0, i.Item6.Item2 != 0 ? i.Item6.Item2 / Math.Abs(i.Item6.Item2) : 0);

                        List<Int2> cells = new List<Int2>();
                        Int2 current = i.Item1;
                        Int2 prev = null;

                        // The filter guarantees that stepping from Start reaches End, so this loop
                        // ends. For (0,0)→(3,0), it collects (0,0), (1,0), (2,0) and (3,0): four
                        // cells for a Length of 3.
                        while (true)
                        {
                            cells.Add(current);
                            prev = current;
                            current = new Int2(current.X + dir.X, current.Y + dir.Y);

                            if (prev?.X == i.Item2.X && prev?.Y == i.Item2.Y)
                            {
                                break;
                            }
                        }

                        return (i.Item1, i.Item2, i.Item3, i.Item4, i.Item5, dir, cells);
                    }
                ).ToList();
        }
    }

}
