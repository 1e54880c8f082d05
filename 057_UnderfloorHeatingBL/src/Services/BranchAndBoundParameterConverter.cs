/*
 * Converts in both directions between environment data (obstacles, active room, start and entering
 * points, external walls) and branch-and-bound route parameters. GetAllRoutingVariables copies
 * those five fields and adds fixed defaults: turn costs of 1, a 10 percent maximum empty area and
 * stop-on-first-result. It also attaches routing control or user parameters when they are given.
 * GetEnvironmentParameters copies only the five environment fields back.
 */
using SyveRia.Models;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Services
{
    public class BranchAndBoundParameterConverter : IBranchAndBoundParameterConverter
    {
        public BranchAndBoundRouteParameters GetAllRoutingVariables(Ufh2DEnvParameters env_arameters, RoutingParameters alg_parameters = null, UserParameters user_parameters = null)
        {
            // With neither optional argument, only environment fields and defaults are set. A
            // MaxEmptyAreaPercentage of 10 makes the router demand a route covering 90 percent of
            // the grid's free cell area.
            if (alg_parameters == null && user_parameters == null)
            {
                return new BranchAndBoundRouteParameters
                {
                    Obstacles = env_arameters.Obstacles,
                    Room = env_arameters.ActiveRoom,
                    StartPoint = env_arameters.RouteStartPoint,
                    EnteringPoint = env_arameters.RouteEnteringPoint,
                    ExternalWalls = env_arameters.ExternalWalls,
                    LeftTurnCost = 1,
                    RightTurnCost = 1,
                    MaxEmptyAreaPercentage = 10,
                    StopOnFirstResult = true
                };
            }

            // Only user parameters were supplied, so RoutingControlParams is not assigned.
            if (alg_parameters == null)
            {
                return new BranchAndBoundRouteParameters
                {
                    UserParameters = user_parameters,
                    Obstacles = env_arameters.Obstacles,
                    Room = env_arameters.ActiveRoom,
                    StartPoint = env_arameters.RouteStartPoint,
                    EnteringPoint = env_arameters.RouteEnteringPoint,
                    ExternalWalls = env_arameters.ExternalWalls,
                    LeftTurnCost = 1,
                    RightTurnCost = 1,
                    MaxEmptyAreaPercentage = 10,
                    StopOnFirstResult = true,
                };
            }


            // Reached whenever alg_parameters is set; user_parameters may still be null here and
            // is copied as null.
            return new BranchAndBoundRouteParameters
            {
                RoutingControlParams = alg_parameters,
                UserParameters = user_parameters,
                Obstacles = env_arameters.Obstacles,
                Room = env_arameters.ActiveRoom,
                StartPoint = env_arameters.RouteStartPoint,
                EnteringPoint = env_arameters.RouteEnteringPoint,
                ExternalWalls = env_arameters.ExternalWalls,
                LeftTurnCost = 1,
                RightTurnCost = 1,
                MaxEmptyAreaPercentage = 10,
                StopOnFirstResult = true,
            };
        }

        /// <summary>
        /// Only the five environment fields round-trip, so turn costs, percentages and optional
        /// parameters are lost when converting back and forth.
        /// </summary>
        public Ufh2DEnvParameters GetEnvironmentParameters(BranchAndBoundRouteParameters parameters)
        {
            return new Ufh2DEnvParameters
            {
                Obstacles = parameters.Obstacles,
                ActiveRoom = parameters.Room,
                RouteStartPoint = parameters.StartPoint,
                RouteEnteringPoint = parameters.EnteringPoint,
                ExternalWalls = parameters.ExternalWalls
            };
        }
    }
}
