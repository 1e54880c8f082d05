/*
 * Prices the turn made by the last step of a grid path. The last three cells give two step
 * directions, and the turn between them is looked up in the algorithm data's left and right turn
 * costs.
 */
using SyveRia.Enums;
using SyveRia.Interfaces;
using SyveRia.Models;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Models.Geometry;

namespace SyveRia.Services
{
    public class BbCostCalculatorService : IBbCostCalculatorService
    {
        private readonly IGridCalculationService _gridCalculationService;

        public BbCostCalculatorService(IGridCalculationService gridCalculationService)
        {
            _gridCalculationService = gridCalculationService;
        }

        public double GetTurnCostFromLast(List<Int2> path, HamiltonianBbAlgorithmData data)
        {
            // With fewer than three cells there are not two steps to compare, so no turn is
            // charged.
            if (path.Count < 3)
            {
                return 0;
            }

            var endCoord = path.Last();
            var secondLast = path.ElementAt(path.Count - 2);
            var thirdLast = path.ElementAt(path.Count - 3);
            var previousDirection = _gridCalculationService.GetRelativeNeighboringCoordinatesForPoint(thirdLast, secondLast);
            var currentDirection = _gridCalculationService.GetRelativeNeighboringCoordinatesForPoint(secondLast, endCoord);
            var turnDir = _gridCalculationService.GetRelativeTurnDirection(previousDirection, currentDirection);
            // Only left and right turns cost anything; going straight or staying costs 0, and any
            // other Direction value throws.
            switch (turnDir)
            {
                case Direction.Forward:
                    return 0;
                case Direction.Left:
                    return data.LeftTurnCost;
                case Direction.Right:
                    return data.RightTurnCost;
                case Direction.Stay:
                    return 0;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
