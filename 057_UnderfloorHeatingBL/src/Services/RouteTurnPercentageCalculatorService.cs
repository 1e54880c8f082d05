using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models.Geometry;
using UnderfloorHeating.BL.Models;

namespace UnderfloorHeating.BL.Services
{
    /// <summary>
    /// Turn figures of a route over its grid cells, each a share of the route's cell count.
    /// </summary>
    public class RouteTurnPercentageCalculatorService : IRouteTurnPercentageCalculatorService
    {
        private readonly ITurnCounterService _turnCounterService;

        public RouteTurnPercentageCalculatorService(ITurnCounterService turnCounterService)
        {
            _turnCounterService = turnCounterService;
        }

        /// <summary>
        /// Bends are weighted by their cost factor (adjacent turns by factorForAdjacentTurns);
        /// U-turns are the bends the turn counter does not count as single turns.
        /// </summary>
        public RouteTurnPercentageInfo CalculateRouteTurnCountPercentage(List<Point2D> route, TravelingSalesManGrid2D grid, double factorForAdjacentTurns)
        {
            var cells = new List<Int2>();
            foreach (var cell in route.Select(p => grid.GetNearestCell(p)))
            {
                if (cells.Count == 0 || !cells.Last().Equals(cell)) cells.Add(cell);
            }

            var turnInfo = _turnCounterService.CountTurns(factorForAdjacentTurns, cells, grid);
            double cellCount = System.Math.Max(1, cells.Count);
            var bends = System.Math.Max(0, turnInfo.RouteInfo.Count - 1);

            return new RouteTurnPercentageInfo
            {
                TurnInfo = turnInfo,
                BendCellRatio = turnInfo.TurnPointInfos.Sum(t => t.turnCostFactor) / cellCount,
                SingleTurnCellRatio = turnInfo.SingleTurnCells.Count / cellCount,
                UTurnRatio = System.Math.Max(0, bends - turnInfo.SingleTurnCells.Count) / cellCount,
                SingleTurnPoints = turnInfo.SingleTurnCells.Select(grid.GetAbsolutePoint).ToList()
            };
        }
    }
}
