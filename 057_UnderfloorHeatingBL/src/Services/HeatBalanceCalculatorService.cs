/*
 * Scores how early and how consecutively a route reaches cells next to external walls, with lower
 * values for earlier, unbroken visits. CalculateHeatBalance snaps the route to cells and finds,
 * for each obstacle-free wall cell, the index of its first visit. GetHeatBalanceOfWallCells turns
 * those sorted indices into an average penalty. The result averages one score for all wall cells
 * with one score per extended wall area.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using System.Collections.Generic;
using SyveRia.Models.Geometry;
using System.Linq;
using System;
using UnderfloorHeating.BL.Interfaces;

namespace UnderfloorHeating.BL.Services
{
    public class HeatBalanceCalculatorService : IHeatBalanceCalculatorService
    {
        public double CalculateHeatBalance(List<Point2D> route, TravelingSalesManGrid2D grid, bool flagUsingEntryPoint)
        {
            var extWallCells = grid?.CellsNearExternalWalls?.Where(cell => !grid.HasObstacle(cell)).ToHashSet();
            // A null grid or no obstacle-free wall cells gives 0; a null or empty route gives 1,
            // as does a route that touches no wall cell.
            if (extWallCells == null || !extWallCells.Any())
                return 0;
            if (route == null || !route.Any())
                return 1.0;
            var routeInGridCells = route.Select(pt => grid.GetNearestCell(pt, true)).ToList();

            //Check if route has no proximity to ext walls - No intersections Condition
            if (extWallCells.All(extWallCell => !routeInGridCells.Contains(extWallCell)))
            {
                return 1;
            }

            int num_area = 0;
            double scoreSum = 0;

            var list_intersection_wall_idx = GetListOfFirstIntersectionWithExtWalls(routeInGridCells, extWallCells);

            int current_ctrl_area = 0;
            if (list_intersection_wall_idx.Count > 0 && list_intersection_wall_idx[0] < routeInGridCells.Count &&
                flagUsingEntryPoint)
            {
                // With flagUsingEntryPoint, the first wall visit becomes the baseline, so that
                // first visit costs nothing.
                current_ctrl_area = list_intersection_wall_idx[0];
            }

            var areaScore = GetHeatBalanceOfWallCells(routeInGridCells, list_intersection_wall_idx,
                current_ctrl_area);
            scoreSum += areaScore;
            num_area += 1;

            // Each scored set moves the baseline on by its own cell count before the next set is
            // scored.
            current_ctrl_area += extWallCells.Count;

            // Resta de elements secundaris
            foreach (var wall in grid.ExtendedExternalWallAreaCells)
            {
                var extWallCellsForWall = wall.Value.Where(cell => !grid.HasObstacle(cell)).ToHashSet();

                if (extWallCellsForWall.Count == 0)
                    continue;

                var internal_list_intersection_wall_idx =
                    GetListOfFirstIntersectionWithExtWalls(routeInGridCells, extWallCellsForWall);
                areaScore = GetHeatBalanceOfWallCells(routeInGridCells, internal_list_intersection_wall_idx,
                    current_ctrl_area);
                scoreSum += areaScore;
                num_area += 1;
                current_ctrl_area += extWallCellsForWall.Count;
            }

            // num_area is at least 1 here, because the main wall set is always scored.
            return scoreSum / num_area;
        }


        private List<int> GetListOfFirstIntersectionWithExtWalls(List<Int2> _route, HashSet<Int2> _extWallCells)
        {
            // Unvisited wall cells get the sentinel 1000000 and sort to the end, giving one
            // ascending index per wall cell.
            return (from i in _extWallCells.Select((extWallCell, i) =>
                        (extWallCell,
                            _route.Any(routeCell => routeCell == extWallCell) ? _route.FindIndex(routeCell => routeCell == extWallCell) : 1000000))
                    orderby i.Item2 select i.Item2).ToList();
        }

        private double GetHeatBalanceOfWallCells(List<Int2> _route, List<int> list_intersection_wall_idx,
            int _not_controlable_area)
        {
            // A set scores 1 when even its earliest entry lies past the route length, as the
            // sentinel does.
            if (list_intersection_wall_idx.Count == 0 || list_intersection_wall_idx[0] > _route.Count)
                return 1.0;
            double penaltySum = 0;

            for (int idx = 0; idx < list_intersection_wall_idx.Count; idx++)
            {
                // Subtracting idx means consecutive visits cost nothing extra: with baseline 0,
                // visits at 2 and 3 both give subs 2.
                int subs = (list_intersection_wall_idx[idx] - _not_controlable_area) - idx;

                if (subs < 0)
                    subs = 0;

                if (list_intersection_wall_idx[idx] > _route.Count)
                {
                    // An unvisited cell costs 1, so a 10-cell route with indices [2, 3, 1000000]
                    // scores (0.2 + 0.2 + 1) / 3 ≈ 0.47.
                    penaltySum += 1;
                }
                else
                {
                    penaltySum += Math.Abs((double)subs / _route.Count);
                }
            }
            return penaltySum / list_intersection_wall_idx.Count;
        }
    }
}
