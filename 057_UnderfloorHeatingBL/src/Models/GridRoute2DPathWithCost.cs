/*
 * Holds a route as a list of grid cells with its total cost and cost factors, and splits that
 * route into line segments classified by shape. GetRouteSegmentsByType takes the cells' points,
 * simplifies them with the injected simplifier, pairs neighbouring points into segments and keeps
 * those whose pattern matches the requested flags. A segment no longer than one grid cell next to
 * a longer one is read as a small jog: the jog counts as a pattern turn, and long runs on either
 * side of it that are parallel count as pattern straight.
 */
using SyveRia.Interfaces;
using SyveRia.Models.Grid;
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using System.Diagnostics;
using UnderfloorHeating.BL.Enums;
using UnderfloorHeating.Common.Models;
using MathNet.Spatial.Units;
using MoreLinq;


namespace UnderfloorHeating.BL.Models
{
    [DebuggerDisplay("Cost={Cost}, GridPath.Count={GridPath.Count}")]
    public class GridRoute2DPathWithCost
    {
        /// <summary>
        /// Used only by GetRouteSegmentsByType; DeepClone leaves it null.
        /// </summary>
        private IRoute2DSimplifier _simplifier;

        public GridRoute2DPathWithCost(IRoute2DSimplifier simplifier)
        {
            _simplifier = simplifier;

        }
        public double Cost { get; set; }
        public ScoringTargets CostFactors { get; set; }
        public List<GridCell> GridPath { get; set; }

        /// <summary>
        /// Copies the cost factors and each grid cell through their own DeepClone, so the clone can
        /// be changed without touching the original; the clone gets no simplifier.
        /// </summary>
        public static GridRoute2DPathWithCost DeepClone(GridRoute2DPathWithCost org)
        {

            var cf = org.CostFactors.DeepClone();
            var gp = org.GridPath.Select(gc => gc.DeepClone()).ToList();

            return new GridRoute2DPathWithCost(null)
            {
                Cost = org.Cost,
                CostFactors = cf,
                GridPath = gp
            };


        }

        public List<LineSegment2D> GetRouteSegmentsByType(RouteSegmentType rst, Angle parallelTolerance)
        {

            // A default segment switches off the direction filter below, so every segment goes on
            // to the pattern tests.
            return GetRouteSegmentsByType(rst, new LineSegment2D(), parallelTolerance);
          
        }
        public List<LineSegment2D> GetRouteSegmentsByType(RouteSegmentType rst, LineSegment2D parallelRef, Angle parallelTolerance)
        {
            // A null or empty GridPath returns an empty list before the simplifier is called.
            if (this == null || this.GridPath?.Any() != true)
            {
                return new List<LineSegment2D>();
            }

            // Extract route points from GridCells
            var gridPoints = GridPath
                .Select(gc => gc.Point)
                .Where(pt => pt.HasValue)
                .Select(pt => pt.Value);

            // Simplify the route to reduce noise from tight angles or micro-segments
            var simplifiedPoints = _simplifier.SimplifyRoute(gridPoints.ToList());

            // Create line segments from pairs of simplified points
            var segmentList = simplifiedPoints
                .Pairwise((first, second) => new LineSegment2D(first, second))
                .ToList();

            // Use the grid cell size to determine whether a segment is short enough to be "inside a cell"
            var gridCellSize = GridPath.First().CellSize;

            // Identify and return segments that match the desired type (straight or turn) and direction
            return segmentList
                .Where((seg, index) =>
                {
                    // With a non-default reference, segments not parallel to it within
                    // parallelTolerance are dropped before any pattern test.
                    if (parallelRef != default)
                    {
                        if(seg.Direction.IsParallelTo(parallelRef.Direction, parallelTolerance) == false)
                        {
                            return false;
                        }
                    }

                    // Check if the previous segment is a short "tail" (meaning this segment is a true turn)
                    if (index > 1)
                    {
                        var prev1 = segmentList[index - 1];
                        var prev2 = segmentList[index - 2];
                        // Worked case with cell size 50 and segment lengths 1000, 50, 1000, the
                        // long ones parallel: at index 2 prev1 is short and prev2 long and
                        // parallel, giving PatternStraight; at index 1 the short segment follows a
                        // long one, giving PatternTurn. The first rule that matches returns, so
                        // these look-back tests win over the look-ahead ones.
                        if (prev1.Length.MeaningfullyLessThanOrEqual(gridCellSize,1) &&
                            prev2.Length.MeaningfullyGreaterThan(gridCellSize, 1))
                        {
                            if (prev2.Direction.IsParallelTo(seg.Direction, parallelTolerance))
                            {
                                return rst.HasFlag(RouteSegmentType.PatternStraight);
                            }
                        }

                        if (seg.Length.MeaningfullyLessThanOrEqual(gridCellSize, 1) &&
                                    prev1.Length.MeaningfullyGreaterThan(gridCellSize, 1))
                        {
                            return rst.HasFlag(RouteSegmentType.PatternTurn);
                        }
                    }

                    // Check if the next segment is a short "tail"(meaning this segment is a corner that ends at a true turn)
                    if (index < segmentList.Count - 2)
                    {
                        // Mirror of the look-back tests: in the same example index 0 sees a short
                        // next1 and a long parallel next2, so it is PatternStraight too.
                        var next1 = segmentList[index + 1];
                        var next2 = segmentList[index + 2];
                        if (next1.Length.MeaningfullyLessThanOrEqual(gridCellSize,1) && 
                            next2.Length.MeaningfullyGreaterThan(gridCellSize,1))
                        {
                            if (next2.Direction.IsParallelTo(seg.Direction, parallelTolerance))
                            {
                                return rst.HasFlag(RouteSegmentType.PatternStraight);
                            }
                        }

                        if (seg.Length.MeaningfullyLessThanOrEqual(gridCellSize,1) && 
                            next1.Length.MeaningfullyGreaterThan(gridCellSize, 1))
                        {
                            return rst.HasFlag(RouteSegmentType.PatternTurn);
                        }
                    }


                    // Reached when no rule above claims the segment; with fewer than three
                    // segments neither look-back nor look-ahead runs, so all are Generic. Because
                    // each test uses HasFlag, asking for several flags returns the union.
                    return rst.HasFlag(RouteSegmentType.Generic);
                })
                .ToList();
        }




    }
}
