/*
 * Measures how much of a grid's free area a route leaves uncovered and returns it as a percentage,
 * together with enlarged squares for the uncovered cells that were given extra weight. A cell
 * counts as covered when some route point snaps to it. Every other available cell with positive
 * area adds its area to the total. That area is scaled up by how close the cell lies to its
 * nearest external-wall cell, relative to the run of available cells along that line. The squares
 * come from GetOffsetPolygon2D, which grows a cell polygon through Clipper.
 */
using ClipperLib;
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Models.Geometry;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Services
{
    public class CoveredAreaPercentageCalculatorService : ICoveredAreaPercentageCalculatorService
    {
        public (double uncoveredAreaPercentage, List<Polygon2D> uncoveredCellRectangles)
            CalculateCoveredAreaPercentage(List<Point2D> route, TravelingSalesManGrid2D grid, UnderfloorHeatingResultScoring scoring)
        {
            double uncoveredArea = 0;

            List<Int2> availableCells = grid.GetAvailableCells();
            List<Polygon2D> balancedUncoveredCellRectangles = new List<Polygon2D>();
            // Each route point is snapped to its nearest cell, so one route point over a cell is
            // enough to mark it covered.
            List<Int2> routeCells = route.Select(pt => grid.GetNearestCell(pt)).ToList();
            // Except yields distinct cells, so each uncovered cell adds its area once; zero-area
            // cells are filtered out before it.
            grid.GetAvailableCells()
                .Where(cell => grid.CellAreas[cell] > 0)
                .Except(routeCells)
                .ForEach(uncoveredCell =>
                {
                    double cellArea = grid.CellAreas[uncoveredCell];

                    // Without any cells near external walls, uncovered cells add their plain area
                    // and no squares are produced.
                    if (grid.CellsNearExternalWalls.Any())
                    {
                        //Find closest wall cell
                        Int2 closestWallCell = grid.CellsNearExternalWalls
                            .MinBy(extWallCell => Math.Abs(extWallCell.X - uncoveredCell.X) +
                                                  Math.Abs(extWallCell.Y - uncoveredCell.Y)).First();

                        // Ties in Manhattan distance go to the first cell MinBy yields.
                        int distanceFromWall = Math.Abs(closestWallCell.X - uncoveredCell.X) +
                                               Math.Abs(closestWallCell.Y - uncoveredCell.Y);

                        double areaCorrectionFactor = 1;
                        if (distanceFromWall > 0)
                        {
                            //Find direction of from wall to uncovered cell as a vector
                            Int2 direction = new Int2(uncoveredCell.X - closestWallCell.X,
                                uncoveredCell.Y - closestWallCell.Y);
                            // The step takes the sign of each axis, so an offset of (3,-2) walks
                            // by (1,-1), moving diagonally when both axes are non-zero.
                            Int2 step = new Int2(direction.X != 0 ? direction.X / Math.Abs(direction.X) : 0,
                                Math.Abs(direction.Y) != 0 ? direction.Y / Math.Abs(direction.Y) : 0);
                            Int2 currentCell = new Int2(uncoveredCell.X + step.X, uncoveredCell.Y + step.Y);
                            int step_idx = distanceFromWall;
                            // step_idx ends as the wall distance plus the count of consecutive
                            // available cells beyond the uncovered cell in that step direction.
                            while (distanceFromWall != 0 && availableCells.Contains(currentCell))
                            {
                                step_idx++;
                                currentCell = new Int2(currentCell.X + step.X, currentCell.Y + step.Y);
                            }

                            // Cells near the wall relative to that run get more weight: distance
                            // 2, run 4 and a factor of 20 give 1 + (1 - 2/4) * 20/100 = 1.1, while
                            // a cell with no available cell beyond it keeps 1.
                            areaCorrectionFactor = 1.0 + (1.0 - (double)distanceFromWall / step_idx) *
                                scoring.UncoveredAreaNearExternalWallFactor / 100.0;

                            if (areaCorrectionFactor.MeaningfullyGreaterThan(1))
                            {
                                // Half the extra weight times the cell size is the offset, so a
                                // factor of 1.1 on a 100-unit cell gives 5.
                                double offset = grid.CellSize * (areaCorrectionFactor - 1) / 2;
                                Polygon2D offsetedSquare = GetOffsetPolygon2D(grid.GetCellPolygon(uncoveredCell), offset);
                                balancedUncoveredCellRectangles.Add(offsetedSquare);
                            }
                        }

                        cellArea *= areaCorrectionFactor;
                    }


                    uncoveredArea += cellArea;
                });

            //Calculate proportion to free cells area
            double uncoveredAreaPercentage = uncoveredArea / grid.FreeCellArea * 100;
            // The list holds only cells whose weight came out meaningfully above 1.
            return (uncoveredAreaPercentage, balancedUncoveredCellRectangles);
        }

        /// <summary>
        /// Returns the input when the offset is near zero. Otherwise it passes Clipper the vertices
        /// rounded to whole numbers with banker's rounding, because Clipper uses integer points, so
        /// fractional coordinates are lost. Only the first polygon Clipper returns is kept.
        /// </summary>
        private Polygon2D GetOffsetPolygon2D(Polygon2D polygon, double offset = 0)
        {
            if (MathNet.Numerics.Precision.AlmostEqual(offset, 0))
                return polygon;
            List<IntPoint> offsettedPolygon =
                Clipper.OffsetPolygons(new List<List<IntPoint>>()
                {
                    polygon.Vertices.Select(pt => new IntPoint((long)Math.Round(pt.X, MidpointRounding.ToEven), (long)Math.Round(pt.Y, MidpointRounding.ToEven))).ToList()
                }, offset).First();
            return new Polygon2D(
                offsettedPolygon.Select(pt => new Point2D(pt.X, pt.Y)));
        }
    }
}
