/*
 * Totals a path's cost as the sum of its per-cell costs plus a turn penalty, where the turns come
 * from the turn counter run over the path and the data's grid.
 */
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveRia.Services
{
    public class PathCostCalculatorService : IPathCostCalculatorService
    {
        private readonly ITurnCounterService _turnCounterService;

        public PathCostCalculatorService(ITurnCounterService turnCounterService)
        {
            _turnCounterService = turnCounterService;
        }

        public double GetPathCost(List<Int2> path, HamiltonianBbAlgorithmData data, List<double> pathCellCosts)
        {
            var turnCountInfo = _turnCounterService.CountTurns(2d, path, data.Grid);

            // Every turn is priced at the larger of the left and right turn costs, and a missing
            // value counts as 0.
            var singleTurnCost = Math.Max(data?.LeftTurnCost ?? 0d, data?.RightTurnCost ?? 0d);
            // Example: left cost 3, right cost 5 and Item2 values 1 and 2 give (1 + 2) * 5 = 15.
            var turnCost = turnCountInfo.TurnPointInfos.Select(i => i.Item2 * singleTurnCost).Sum();
            var pathCost = pathCellCosts?.Sum() ?? 0d;
            return turnCost + pathCost;
        }
    }
}
