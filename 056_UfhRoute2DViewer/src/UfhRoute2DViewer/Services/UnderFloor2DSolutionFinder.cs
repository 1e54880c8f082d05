/*
 * Routes many sampled parameter sets in parallel over one grid and groups every route found.
 * FindSolutions creates the router manager once from the router settings and shares it across all
 * samples. For each sample, the object returned by ShallowClone gets that sample's control
 * parameters, its start point and the shared grid, and is then routed. Each non-empty path goes
 * into a thread-safe bag with its set name, parameters, cost and cost factors. Once every sample
 * is done, the bag's contents go to the DLL service for grouping.
 */
using SyveRia.Extensions;
using SyveRia.Models.Grid;
using MLUfhRoutingLibrary.Interfaces;
using MLUfhRoutingLibrary.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UfhRoute2DViewer.Interfaces;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Models;

namespace UfhRoute2DViewer.Services
{
    public class UnderFloor2DSolutionFinder : IUnderFloor2DSolutionFinder
    {
        private readonly IRouterManagerFactory _routerManagerFactory;
        private readonly IDLLService _dLLService;

        public UnderFloor2DSolutionFinder(IRouterManagerFactory routerManagerFactory,IDLLService dLLService)
        {
            _routerManagerFactory = routerManagerFactory;
            _dLLService = dLLService;
        }

        public List<UnderfloorHeatingSolution> FindSolutions(List<MLSampleOutput> mlSampleParams, BranchAndBoundRouteParameters parameters)
        {
            // The grid is cloned once, outside the loop, and that one copy is assigned to every
            // sample's parameters, so all parallel routes read the same grid instance.
            var copiedGrid = parameters.Grid.DeepClone();
            var router = _routerManagerFactory.CreateRouterManager(parameters.RouterSetting);
            // Entries are (set name, parameters, path cells, (cost, cost factors)), and
            // ConcurrentBag lets worker threads add to it without locks.
            var parameterSetSolutions = new ConcurrentBag<(string, BranchAndBoundRouteParameters, List<GridCell>, (double, ScoringTargets))>();
            var cts = new CancellationTokenSource();
            // Runs at most one worker per logical processor.
            var po = new ParallelOptions { CancellationToken = cts.Token, MaxDegreeOfParallelism = Environment.ProcessorCount };
            try
            {
                Parallel.ForEach(mlSampleParams, po, (mlParamSet) =>
                {
                    var parClone = parameters.ShallowClone();
                    parClone.RoutingControlParams = mlParamSet.SampledParams;
                    parClone.StartPoint = mlParamSet.SampledStartPoint;
                    parClone.Grid = copiedGrid;

                    var res = router.Route(parClone, false);
                    // A null route list counts as no routes, and null or empty paths are skipped,
                    // so a sample that finds nothing adds no entry.
                    var gridRoutes = res.GridRoutes ?? new List<GridRoute2DPathWithCost>();
                    foreach (var hSolution in gridRoutes)
                    {
                        if (hSolution.GridPath?.Any() == true)
                        {
                            parameterSetSolutions.Add((parClone.RoutingControlParams.Name, parClone, hSolution.GridPath?.ToList() ?? new List<GridCell>(), (hSolution.Cost, hSolution.CostFactors)));
                        }
                    }
                    Console.WriteLine("Thread {0} is completed...", Thread.CurrentThread.ManagedThreadId);
                    po.CancellationToken.ThrowIfCancellationRequested();
                });
                cts.Cancel();
            }
            catch (OperationCanceledException e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                cts.Dispose();
            }

            // Grouping works on a snapshot of the bag taken after every worker has finished.
            return _dLLService.GetGroupedResults(parameterSetSolutions.ToList());
        }
    }
}
