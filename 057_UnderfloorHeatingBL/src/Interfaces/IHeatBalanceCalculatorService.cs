/*
 * Computes one heat balance value for a route on a grid, with or without the entry point.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using System.Collections.Generic;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IHeatBalanceCalculatorService
    {
        double CalculateHeatBalance(List<Point2D> route, TravelingSalesManGrid2D grid, bool flagUsingEntryPoint);
    }
}
