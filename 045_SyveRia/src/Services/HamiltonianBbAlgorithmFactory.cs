/*
 * Builds one HamiltonianBbAlgorithm per call. It packs the grid's cell data, the user's time
 * limits, the turn costs and the routing flags into a HamiltonianBbAlgorithmData. The services are
 * injected once in the constructor and passed to every algorithm this instance creates. The snake
 * setting overrides two options before the data is built: the forward-neighbour preference and the
 * follow-after-one-round flag.
 */
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;

namespace SyveRia.Services
{
    public class HamiltonianBbAlgorithmFactory : IHamiltonianBbAlgorithmFactory
    {
        private readonly INeighborService _neighborService;
        private readonly ICellService _cellService;
        private readonly IGridGeometryService _gridGeometryService;
        private readonly IBbCostCalculatorService _costCalculatorService;
        private readonly ICoveredAreaCalculatorService _coveredAreaCalculatorService;
        private readonly IPathRoundCheckerService _pathRoundCheckerService;
        private readonly IPathCostCalculatorService _pathCostCalculatorService;

        /// <summary>
        /// The services are only stored here and shared by every algorithm created later, so they
        /// must be usable across several algorithm instances.
        /// </summary>
        public HamiltonianBbAlgorithmFactory(INeighborService neighborService, ICellService cellService,
            IGridGeometryService gridGeometryService, IBbCostCalculatorService costCalculatorService,
            ICoveredAreaCalculatorService coveredAreaCalculatorService,
            IPathRoundCheckerService pathRoundCheckerService,
            IPathCostCalculatorService pathCostCalculatorService)
        {
            _neighborService = neighborService;
            _cellService = cellService;
            _gridGeometryService = gridGeometryService;
            _costCalculatorService = costCalculatorService;
            _coveredAreaCalculatorService = coveredAreaCalculatorService;
            _pathRoundCheckerService = pathRoundCheckerService;
            _pathCostCalculatorService = pathCostCalculatorService;
        }

        /// <summary>
        /// isSnake takes precedence over followAfterOneRound. With isSnake true and
        /// followAfterOneRound true, the data gets FollowAfterOneRound false; with isSnake false,
        /// the caller's value is passed through unchanged.
        /// </summary>
        public IHamiltonianBbAlgorithm CreateBbAlgorithm(RoutingParameters routingControlParams,
            UserParameters userParams, TravelingSalesManGrid2D grid,
            bool isPathDoubleRow, double leftTurnCost, double rightTurnCost,
            double minCoverageAreaM2, bool isSnake, bool followAfterOneRound, bool stopOnFirstResult, bool useBeautifiedTurnCounting)
        {
            // Non-snake runs always get PreferForwardNeighbor true, and snake runs keep the
            // caller's setting. This adjusted routingControlParams is the one placed into the data
            // below.
            routingControlParams.PreferForwardNeighbor = isSnake ? routingControlParams.PreferForwardNeighbor : true;

            // Wall, obstacle and extended-wall-area collections are taken straight from the grid,
            // and the grid itself is passed as well. useBeautifiedTurnCounting goes to the
            // algorithm's constructor rather than into the data object.
            return new HamiltonianBbAlgorithm(new HamiltonianBbAlgorithmData
            {
                LeftTurnCost = leftTurnCost,
                RightTurnCost = rightTurnCost,
                MinCoveredAreaM2 = minCoverageAreaM2,
                FollowAfterOneRound = isSnake ? false : followAfterOneRound,
                StopOnFirstResult = stopOnFirstResult,
                IsPathDoubleRow = isPathDoubleRow,
                CellAreas = grid.CellAreas,
                CellsNearExternalWalls = grid.CellsNearExternalWalls,
                Grid = grid,
                NearWallCoordinates = grid.CellsNearWalls,
                Obstacles = grid.CellsWithObstacles,
                MaxTimeMs = userParams.MaxSearchTimeMS,
                UserTimeOutMs = userParams.MaxTimeOutMS,
                ExtendedExternalWallAreaLevelValues = grid.ExtendedExternalWallAreaLevelValues,
                ExtendedExternalWallAreaCells = grid.ExtendedExternalWallAreaCells,
                RoutingControlParams = routingControlParams

            },
            _neighborService, _cellService, _gridGeometryService, _costCalculatorService,
                _coveredAreaCalculatorService, _pathRoundCheckerService,
                _pathCostCalculatorService, useBeautifiedTurnCounting);
        }
    }
}
