/*
 * Declares the routing service contract: build routing parameters from optional environment,
 * algorithm and user inputs, run the branch-and-bound router on them, then group and order the
 * resulting heating solutions.
 */
namespace MLUfhRoutingLibrary.Interfaces
{
    using System.Collections.Generic;
    using SyveRia.Models;
    using UnderfloorHeating.BL.Models;
    using UnderfloorHeating.Common.Models;

    public interface IDLLService
    {
        BranchAndBoundRouteParameters
            GetAllRoutingVariables(
                Ufh2DEnvParameters env_params = null,
                RoutingParameters alg_parameters = null,
                UserParameters user_paramters = null,
                bool flag_debug_show = false);

        BranchAndBoundRouterResult
            RunRoutingAlgorithm(
                BranchAndBoundRouteParameters alg_params,
                bool flag_debug_show = false);

        List<UnderfloorHeatingSolution>
            GetOrderedSolutions(
                List<UnderfloorHeatingSolution> alg_grouped_result,
                UserParameters user_paramters);

        /// <summary>
        /// Each tuple pairs a named parameter set with its solution cells and a score made of an
        /// area-to-path ratio and a scoring target.
        /// </summary>
        List<UnderfloorHeatingSolution>
            GetGroupedResults(
                List<(string name, BranchAndBoundRouteParameters parameters, List<SyveRia.Models.Grid.GridCell> solution, (double area_path_ratio, ScoringTargets scoring_target))> parameterSetSolutions);
    }
}
