/*
 * Scores a list of routing solutions in parallel and returns a short list of the cheapest. Each
 * solution is priced from its reference path and grid, or from its cost factors when its
 * experimental flag is set. A running minimum guarded by a lock records the best score. The scored
 * list is then sorted by ascending score and cut to at most 21 items.
 */
using MoreLinq.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Services
{
    public class UfhSolutionOrderer : IUfhSolutionOrderer
    {
        private readonly IBranchAndBoundRoutePriceCalculator _routePriceCalculator;

        public UfhSolutionOrderer(IBranchAndBoundRoutePriceCalculator routePriceCalculator)
        {
            _routePriceCalculator = routePriceCalculator;
        }


        public List<UnderfloorHeatingSolution> OrderSolutions(List<UnderfloorHeatingSolution> solutions,
            UnderfloorHeatingResultScoring resultScoring, SyveRia.Models.UserParameters userParameters)
        {


            // Starts high so the first score always replaces it.
            double min_solution_score = float.MaxValue;
            var minScoreLock = new object();

            var min_num_sols = 10;
            var max_num_sols = 20;

            /* Prepare path scoring based on number of turns and number of crossings*/
            if (solutions != null)
            {
                CancellationTokenSource cancelSource = new CancellationTokenSource();
                ParallelOptions po = new ParallelOptions();
                po.CancellationToken = cancelSource.Token;
                po.MaxDegreeOfParallelism = System.Environment.ProcessorCount;
                try
                {
                    // Each iteration writes only its own solution's PricingResult. The running
                    // minimum is the only state shared across threads, hence the lock.
                    System.Threading.Tasks.Parallel.ForEach(solutions, po, s =>
                    {
                        if (s.UseExperimentalVersion == false)
                        {
                            s.PricingResult = _routePriceCalculator.GetRouteScore(s.ReferencePath, resultScoring, s.Grid, userParameters);
                        }
                        else
                        {
                            s.PricingResult = _routePriceCalculator.GetRouteScore(resultScoring, s.CostFactors);
                        }

                        lock (minScoreLock)
                        {
                            if (s.PricingResult.Score < min_solution_score)
                            {
                                min_solution_score = s.PricingResult.Score;
                            }
                        }

                        po.CancellationToken.ThrowIfCancellationRequested();
                    });
                    // Cancelling only after ForEach has returned stops nothing; any other exception is
                    // written to the console and passed on to the caller, so no solution reaches the
                    // sort below without a PricingResult.
                    cancelSource.Cancel();
                }
                catch (OperationCanceledException ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    throw;
                }
                finally
                {
                    cancelSource.Dispose();
                }
            }

            // Sorted ascending, so when every solution was scored, the first item's score equals
            // min_solution_score.
            var sorted = solutions?.OrderBy(s => s.PricingResult.Score).ToList();
            int counter = 0;
           

            // TakeUntil keeps the item that makes its predicate true, and counter rises once per
            // item. So the list ends at the 21st item, or at the first item after the 10th whose
            // score is above the minimum. Example: with scores 1, 2, 2, and so on, 11 items come
            // back; if 25 solutions tie, 21 come back.
            return sorted.TakeUntil(
                x => ++counter > max_num_sols || x.PricingResult.Score > min_solution_score && counter > min_num_sols)
                .ToList();
        }
    }
}
