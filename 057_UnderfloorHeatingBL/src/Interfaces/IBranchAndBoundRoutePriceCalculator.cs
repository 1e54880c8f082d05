/*
 * Scores a route in two ways: from scoring targets already computed, weighted by the user's
 * scoring, or from the raw point route with its grid and user parameters.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Models;
using System.Collections.Generic;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IBranchAndBoundRoutePriceCalculator
    {
        BranchAndBoundRoutePriceResult GetRouteScore(
            UnderfloorHeatingResultScoring userScoringWeights,
            ScoringTargets routeVariables
            );

        BranchAndBoundRoutePriceResult GetRouteScore(
            List<Point2D> route,
            UnderfloorHeatingResultScoring scoring,
            TravelingSalesManGrid2D grid,
            UserParameters userParameters);
    }
}
