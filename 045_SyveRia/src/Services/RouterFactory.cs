using System;
using System.Collections.Generic;
using SyveRia.Enums;
using SyveRia.Interfaces;
using SyveRia.Interfaces.Piping;
using SyveRia.Models;

namespace SyveRia.Services
{
    /// <summary>
    /// Maps a routing mode to its route finder; only DivideToCells currently yields one.
    /// </summary>
    public class RouterFactory : IRouterFactory
    {
        /// <summary>
        /// Create service which is determining the dynamic costs
        /// </summary>
        private readonly IDynamicCostCalculator _dynamicCostCalculator;
        /// <summary>
        /// Create service which is determining the legality of dynamic positions
        /// </summary>
        private readonly IDynamicPositionChecker _dynamicPositionChecker;
        /// <summary>
        /// Create service which builds dynamic grid
        /// </summary>
        private readonly IDynamicGridBuilder _dynamicGridBuilder;
        /// <summary>
        /// Cost provider for mirror system
        /// </summary>
        private readonly IReferenceFactorCalculator _referenceFactorCalculator;
        /// <summary>
        /// Service for converting list of points in 3D space into list of pipework parts
        /// (like list of pipes, elbows, etc.)
        /// </summary>
        private readonly IPointListToPartListService _pointListToPartListService;

        /// <summary>
        /// Default constructor
        /// </summary>
        public RouterFactory(IDynamicGridBuilder dynamicGridBuilder, IDynamicCostCalculator dynamicCostCalculator,
            IDynamicPositionChecker dynamicPositionChecker, IReferenceFactorCalculator referenceFactorCalculator,
            IPointListToPartListService pointListToPartListService)
        {
            // The dynamic grid, cost and position services are stored for the dynamic modes, which
            // are not yet built; only the reference factor and part list services are passed on.
            _dynamicGridBuilder = dynamicGridBuilder;
            _dynamicCostCalculator = dynamicCostCalculator;
            _dynamicPositionChecker = dynamicPositionChecker;
            _referenceFactorCalculator = referenceFactorCalculator;
            _pointListToPartListService = pointListToPartListService;
        }

        /// <summary>
        /// Method creates route finder which search object needs
        /// </summary>
        /// <param name="type">Type of routing finder implementation</param>
        /// <param name="gridProvider">Grid provider</param>
        /// <param name="rooms">List of rooms</param>
        public IRouteFinder CreateRouteFinder(RoutingType type, ISpaceRoutingGridProvider gridProvider,
            IEnumerable<AutoRouterRoom> rooms)
        {
            switch (type)
            {
                case RoutingType.DivideToCells:
                    // The grid is fetched from the provider at creation time, so each finder works
                    // on the grid current at that moment.
                    return new CellRouteFinder(gridProvider.GetGrid(), rooms, _referenceFactorCalculator, _pointListToPartListService);
                case RoutingType.DynamicPositions:
                    // These modes throw so callers fail immediately rather than receive a partial
                    // router.
                    throw new NotImplementedException("Implementation is incomplete. Use DivideToCells instead.");
                case RoutingType.DivideToCellsDynamic:
                    throw new NotImplementedException("Implementation is incomplete. Use DivideToCells instead.");
                default:
                    // Any unknown enum value is rejected explicitly.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
