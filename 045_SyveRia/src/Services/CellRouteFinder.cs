using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.AStar;
using SyveRia.Interfaces.Piping;
using SyveRia.Internals.Algorithms.AStar;
using SyveRia.Models;
using SyveRia.Models.Grid;
using SyveRia.Services.AStar.StaticCells;

// ReSharper disable PossibleMultipleEnumeration

namespace SyveRia.Services
{
    /// <summary>
    /// Route finder implementation which is using A* algorithm
    /// Space is divided into cells, and it is evaluated if pipe is able to fit in the cell (cell is empty,
    /// and there is enough space around the cell for pipe diameter.
    /// </summary>
    public class CellRouteFinder : IRouteFinder
    {        
        private readonly SpaceRoutingGrid _grid;
        private readonly IReferenceFactorCalculator _referenceFactorCalculator;
        private readonly IPointListToPartListService _pointListToPartListService;
        private readonly List<AutoRouterRoom> _rooms;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="spaceRoutingGrid">Space routing grid to use</param>
        /// <param name="rooms">Rooms to use</param>
        public CellRouteFinder(SpaceRoutingGrid spaceRoutingGrid, IEnumerable<AutoRouterRoom> rooms,
            IReferenceFactorCalculator referenceFactorCalculator, IPointListToPartListService pointListToPartListService)
        {
            _grid = spaceRoutingGrid;
            _referenceFactorCalculator = referenceFactorCalculator;
            _pointListToPartListService = pointListToPartListService;
            _rooms = rooms.ToList();
        }

        /// <summary>
        /// Find the shortest route between the start and the target
        /// </summary>
        /// <param name="options">Routing configuration</param>
        /// <returns>Path found</returns>
        public (bool isValid, double pathLength, List<IPipeworkPart> path) FindShortestRoute(McRoutingOptions options)
        {
            // Nodes listed here are excluded from the search so the route cannot join the straight
            // start run from a side angle.
            var startPathToAvoid = new List<SpaceGridNode>();

            // If using specified starting direction - find starting points which shouldn't be used
            // - this will help us in case pipe is straight - it won't connect with this point by another angle - since we want straight path.
            if (options.UseStartingDirection)
            {
                var dist = 0.0;
                // Steps one grid length at a time along the starting direction until past
                // StartingOffset, so the last sampled point can lie up to one grid length beyond
                // the offset; e.g. offset 250 with grid length 100 samples at 100, 200 and 300.
                while (dist <= options.StartingOffset)
                {
                    dist += _grid.Grid.GridLength;
                    var point = _grid.Grid.GetNodeAbsolutePos(_grid.StartNode.Position).ToPoint3D() + dist * options.StartingDirection;
                    var gridIndex = _grid.Grid.GetNodeAtAbsolutePosition(point.ToPoint3());
                    // Sample points falling outside the grid are skipped rather than treated as
                    // errors.
                    var gridNode = _grid.Grid.IsIndexInsideGrid(gridIndex) ? _grid.Grid.GetNodeAtPos(gridIndex) : null;
                    if (gridNode != null)
                        startPathToAvoid.Add(gridNode);
                }
            }
            
            var cellRouteFinderServices = GetCellRouteFinderServices(options);

            var path = AStarSearch.Search(_grid.StartNode, cellRouteFinderServices, out var distance, startPathToAvoid);

            // A null or empty search result reports an invalid route, and the part list is built
            // from an empty point sequence instead of null.
            return (path?.Count > 0, distance, _pointListToPartListService.GetPipeParts(path?.ToArray()
                                                  .Select(gridPos => _grid.Grid.GetNodeAbsolutePos(gridPos.Position)) ?? Enumerable.Empty<Models.Geometry.Point3<double>>()));
        }
        
        private ICellRouteFinderService<SpaceGridNode> GetCellRouteFinderServices(McRoutingOptions options)
        {
            // A fresh service is built per call so that per-request options and biases are not
            // shared between searches.
            return new CellRouteFinderService(_grid.Grid, _grid.StartPtGridPosition, _grid.TargetPtGridPosition,
                _grid.EndPtGridPositions, options.RoutingBiases, _referenceFactorCalculator, _rooms, options);
        }
    }
}
