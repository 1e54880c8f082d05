/*
 * Builds an IHamiltonianBbAlgorithm bound to one grid, the routing and user parameters, left and
 * right turn costs, a minimum coverage area, and behaviour switches. Each instance carries its own
 * configuration.
 */
using SyveRia.Extensions;
using SyveRia.Models;

namespace SyveRia.Interfaces
{
    public interface IHamiltonianBbAlgorithmFactory
    {
        IHamiltonianBbAlgorithm CreateBbAlgorithm(
            RoutingParameters routingControlParams,
            UserParameters userParams,
            TravelingSalesManGrid2D grid,
            bool isPathDoubleRow,
            double leftTurnCost,
            double rightTurnCost,
            double minCoverageAreaM2,
            bool isSnake,
            bool followAfterOneRound,
            bool stopOnFirstResult,
            bool useBeautifiedTurnCounting);
    }
}
