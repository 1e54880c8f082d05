/*
 * Converts an underfloor heating request into branch-and-bound parameters. The request's spacing
 * and pattern settings go into UserParameters, the circuit area, obstacles, walls and points into
 * the parameter object, and the grid builder is attached last so the parameters can build their
 * cell grid. Null obstacle and wall lists become empty lists, and missing routing control
 * parameters become a new default set.
 */
using System.Collections.Generic;
using System.Linq;
using SyveRia.Models;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Services
{
    /// <summary>
    /// Turns the room-pattern request into branch-and-bound parameters over the circuit area and
    /// builds their cell grid.
    /// </summary>
    public class RoutingParamsConverter : IRoutingParamsConverter
    {
        private readonly ITravelingSalesManGridBuilder _gridBuilder;

        public RoutingParamsConverter(ITravelingSalesManGridBuilder gridBuilder)
        {
            _gridBuilder = gridBuilder;
        }

        public BranchAndBoundRouteParameters ConvertRoutingParameters(UfhRoutingParameters parameters)
        {
            // Entry point use and the 2000 ms search limit are fixed, whatever the request holds.
            var userParameters = new UserParameters
            {
                PipeDistance = parameters.PipeDistance,
                DistanceFromWall = parameters.DistanceFromWall,
                ThickerPipingNearExternalWall = parameters.UseDenserPiping,
                ColdAreaDistance = parameters.DenserPipingAreaDepth,
                TargetRoutingPattern = parameters.RoutingMethod,
                UseEntryPoint = true,
                MaxSearchTimeMS = 2000,
            };

            var bbParameters = new BranchAndBoundRouteParameters(userParameters)
            {
                Room = new AutoRouterRoom { Area = parameters.CircuitArea },
                Obstacles = parameters.Obstacles ?? new List<Obstacle>(),
                ExternalWalls = parameters.ExternalWalls ?? new List<ExternalWall>(),
                StartPoint = parameters.StartPoint,
                EnteringPoint = parameters.RoomEnterPoint,
                RoutingControlParams = parameters.RoutingParameters?.FirstOrDefault() ?? new RoutingParameters(),
                FlagUseExperimentalVersion = false,
                // As the environment converter does: each parameter set gives its first route.
                MaxEmptyAreaPercentage = 10,
                StopOnFirstResult = true,
            };

            // The same injected builder is attached to every parameter object returned.
            bbParameters.SetGridBuilder(_gridBuilder);
            return bbParameters;
        }
    }
}
