/*
 * Runs one routing attempt per set of routing parameters in parallel and groups the attempts that
 * produce the same path into one heating solution each. All attempts share a single deep copy of
 * the grid, and each attempt gets its own router and its own shallow copy of the branch-and-bound
 * settings. The method waits for all attempts or for an overall time limit, whichever comes first.
 * It then discards unfinished attempts and, if asked, failed ones. Each group of matching paths
 * becomes one solution that carries the names of every parameter set that produced it.
 */
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Models;
using MathNet.Spatial.Euclidean;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;
using UnderfloorHeatingDemo.Common;

namespace UnderfloorHeating.BL.Services
{
   public class UnderFloorSolutionFinder : IUnderFloorSolutionFinder
   {
      private readonly IRouterManagerFactory _routerManagerFactory;
      private readonly IPolyline2DOffsetter _polyline2DOffsetter;

      public UnderFloorSolutionFinder(IRouterManagerFactory routerManagerFactory,
         IPolyline2DOffsetter polyline2DOffsetter
         )
      {
         _routerManagerFactory = routerManagerFactory;
         _polyline2DOffsetter = polyline2DOffsetter;
      }

      public async
         Task<List<UnderfloorHeatingSolution>>
         FindSolutionsAsync(List<RoutingParameters> routingParams, BranchAndBoundRouteParameters parameters,
            Point2D roomEnterPoint)
      {
         // One clone serves every attempt and every returned solution, so the caller's grid stays
         // untouched but the attempts share this copy.
         var grid = parameters.Grid.DeepClone();
         var routingTasks = routingParams.Select(rp =>
         {
            var router = _routerManagerFactory.CreateRouterManagerAsync(parameters.RouterSetting);
            var param = parameters.ShallowClone();
            param.RoutingControlParams = rp;
            param.Grid = grid;
            // The outer task blocks on the router's result, so it completes only when routing
            // does; the parameter set's name travels with it for grouping later.
            return (Task.Factory.StartNew(() => router.RouteAsync(param, false).Result), rp.Name);
         }).ToArray();
         // The budget scales with the number of attempts: 4 parameter sets with MaxTimeMs 2000
         // allow 4 × 2000 × 3 = 24000 ms.
         var fullRoutingTime = routingTasks.Length * parameters.MaxTimeMs * 3;

         await Task.WhenAny(Task.WhenAll(routingTasks.Select(t => t.Item1).ToArray()),
            Task.Delay(fullRoutingTime));
         // Attempts still running, faulted or cancelled after the wait are dropped; nothing here
         // stops the ones still running.
         routingTasks = routingTasks.Where(rt => rt.Item1.Status == TaskStatus.RanToCompletion).ToArray();

         // Without this flag, failed results are kept, and a result with no route is grouped under
         // an empty path.
         if (parameters.IgnoreFailedResults)
         {
            // Only attempts that finished in time remain, so reading Result here does not block.
            routingTasks = routingTasks.Where(rt => rt.Item1.Result?.IsOk ?? false).ToArray();
         }

         var grResults =
            new List<(List<Point2D> referencePath,
            List<BranchAndBoundRouterResult> routerResults,
            List<string> routingParameters)>();

         routingTasks.ForEach(rt =>
         {
            var route = rt.Item1.Result?.Routes?.FirstOrDefault()?.Path ?? new List<Point2D>();
            // Attempts whose first route matches by Helper.IsSame share one entry, so identical
            // layouts from different parameter sets yield one solution.
            var foundIndex = grResults.FindIndex(k => Helper.IsSame(k.referencePath, route));
            if (foundIndex == -1)
            {
               grResults.Add((route, new List<BranchAndBoundRouterResult> { rt.Item1.Result }, new List<string> { rt.Item2 }));
            }
            else
            {
               var rtRes = grResults.ElementAt(foundIndex);
               rtRes.routerResults.Add(rt.Item1.Result);
               rtRes.routingParameters.Add(rt.Item2);
               // The tuple is a value copy, but its lists are shared references; writing it back
               // keeps the stored entry consistent.
               grResults[foundIndex] = rtRes;
            }
         });



         // Description joins the group's names, e.g. "A, B"; cost factors and covered area come
         // from the group's first result, and RoutingParameters is the first input set whose name
         // is in the group.
         var solutions =
            (from rt in grResults
            let descr = string.Join(", ", rt.routingParameters)
            select new UnderfloorHeatingSolution(_polyline2DOffsetter)
            {
               Description = descr,
               ReferencePath = rt.referencePath,
               CostFactors = rt.routerResults.First()?.GridRoutes?.FirstOrDefault()?.CostFactors,
               CoveredAreaM2 = rt.routerResults.First()?.CoveredAreaM2 ?? 0.0,
               RoutingParameters = routingParams.FirstOrDefault(r => rt.routingParameters.Contains(r.Name)),
               TurnCount = Helper.GetPathTurnCount(rt.referencePath),
               Grid = grid,
               RequiresReturnRoute = parameters.RoutingMethod == RoutingPattern.Single && parameters.RouterSetting != RouterSetting.RibkaStandardRouter
            }).ToList();
         return solutions;
      }

      private double GetPathLengthInCells(List<Point2D> path, double pipeDistance)
      {
         var pathLengthInMeters = GetPathLength(path);
         return pathLengthInMeters / pipeDistance;
      }

      private double GetPathLength(List<Point2D> path)
      {
         if (path == null)
            return 1.0;
         return path.Pairwise((p1, p2) => p1.DistanceTo(p2)).Sum();
      }
   }
}
