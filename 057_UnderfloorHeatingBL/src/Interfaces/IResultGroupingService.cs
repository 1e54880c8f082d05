/*
 * Groups routing results into heating solutions and orders those solutions by the user's
 * parameters.
 */
using SyveRia.Models;
using SyveRia.Models.Grid;
using System.Collections.Generic;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IResultGroupingService
    {
        List<UnderfloorHeatingSolution> GetOrderedSolutions(List<UnderfloorHeatingSolution> alg_grouped_result, UserParameters user_paramters);

        /// <summary>
        /// Groups a single router result, using the parameters that produced it.
        /// </summary>
        List<UnderfloorHeatingSolution> GetGroupedResults(BranchAndBoundRouterResult alg_result, BranchAndBoundRouteParameters alg_parameters);

        /// <summary>
        /// Groups several parameter sets at once; each tuple holds a string, the route parameters,
        /// the cell path, and a number paired with its scoring targets.
        /// </summary>
        List<UnderfloorHeatingSolution> GetGroupedResults(List<(string,
                                                               BranchAndBoundRouteParameters ,
                                                               List<GridCell>,
                                                               (double, ScoringTargets targets))> parameterSetSolutions);
    }
}
