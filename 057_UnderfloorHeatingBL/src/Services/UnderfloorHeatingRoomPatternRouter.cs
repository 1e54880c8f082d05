/*
 * Finds ranked heating pipe layouts for one room. It picks the routing parameter sets to try,
 * converts the caller's settings into branch-and-bound parameters, and runs the total router. It
 * then orders the resulting solutions with a fresh scoring object and maps each one into a routing
 * solution for the caller.
 */
using SyveRia.Enums;
using SyveRia.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Services
{
   public class UnderfloorHeatingRoomPatternRouter : IUnderfloorHeatingRoomPatternRouter
   {
      private readonly IUnderFloorTotalRouter _underFloorTotalRouter;
      private readonly IUfhSolutionOrderer _solutionOrderer;
      private readonly IDoublePipeOrderManager _doublePipeOrderManager;
      private readonly IRoutingParametersReader _routingParametersReader;
      private readonly IRoutingParamsConverter _routingParamsConverter;
      private readonly IUnderfloorHeatingResultScoringProvider _underfloorHeatingResultScoringProvider;

      public UnderfloorHeatingRoomPatternRouter(IUnderFloorTotalRouter underFloorTotalRouter,
         IUfhSolutionOrderer solutionOrderer,
         IDoublePipeOrderManager doublePipeOrderManager,
         IRoutingParametersReader routingParametersReader,
         IRoutingParamsConverter routingParamsConverter,
         IUnderfloorHeatingResultScoringProvider underfloorHeatingResultScoringProvider
         )
      {
         _underFloorTotalRouter = underFloorTotalRouter;
         _solutionOrderer = solutionOrderer;
         _doublePipeOrderManager = doublePipeOrderManager;
         _routingParametersReader = routingParametersReader;
         _routingParamsConverter = routingParamsConverter;
         _underfloorHeatingResultScoringProvider = underfloorHeatingResultScoringProvider;
      }

      public async Task<List<UfhRoutingSolution>> FindRoomPatternsAsync(UfhRoutingParameters parameters)
      {
         // Parameter sets supplied by the caller take priority; the reader is consulted only when
         // that list is null or empty.
         var routingParams = parameters.RoutingParameters != null && parameters.RoutingParameters.Any()
            ? parameters.RoutingParameters
            : _routingParametersReader.ReadParameters();
         // Routing cannot start without at least one parameter set, so an empty or null list from
         // both sources ends the call with an exception.
         if (routingParams == null || !routingParams.Any())
            throw new System.InvalidOperationException("No routing parameters available from cloud or locally");

         var bbRouteParams = _routingParamsConverter.ConvertRoutingParameters(parameters);
         var result = await _underFloorTotalRouter.RouteAsync(routingParams, bbRouteParams, parameters.RoomEnterPoint);
         var scoring = _underfloorHeatingResultScoringProvider.GetResultScoring();
         // This is set after routing, so it affects only the ordering step, which receives these
         // user parameters.
         bbRouteParams.UserParameters.UseEntryPoint = false;
         result.Solutions = _solutionOrderer.OrderSolutions(result.Solutions, scoring, bbRouteParams.UserParameters);
         // A null solution list yields an empty result. IsRowInstallation is true for every
         // routing method except Spiral.
         var solutions = result.Solutions?.Select(solution =>
            new UfhRoutingSolution
            {
               MiddleRouteIndex = solution.MiddleIndex,
               Route = solution.ReferencePath,
               RoutingParameterses = new List<RoutingParameters> {solution.RoutingParameters},
               IsRowInstallation = parameters.RoutingMethod != RoutingPattern.Spiral
            }).ToList() ?? new List<UfhRoutingSolution>();
         return solutions;
      }
   }
}
