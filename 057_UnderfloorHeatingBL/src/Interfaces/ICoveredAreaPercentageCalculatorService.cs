/*
 * Takes a point route, its grid and the scoring settings, and returns a percentage with a list of
 * widened route polygons. The Services namespace declares a same-named interface with the same
 * method.
 */
using System.Collections.Generic;
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface ICoveredAreaPercentageCalculatorService
    {
        /// <summary>
        /// Bestimmt den Anteil ( 0 - 100%) der bedeckten Fläche
        /// </summary>
        (double uncoveredAreaPercentage,
            List<Polygon2D> widenRoute) CalculateCoveredAreaPercentage(
                List<Point2D> route,
                TravelingSalesManGrid2D grid,
                UnderfloorHeatingResultScoring scoring);

    }
}
