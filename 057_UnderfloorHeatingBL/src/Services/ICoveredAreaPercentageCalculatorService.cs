using System.Collections.Generic;
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Services
{
    /// <summary>
    /// Berechnet den Prozentsatz der durch die Route abgedeckten Fläche
    /// </summary>
    public interface ICoveredAreaPercentageCalculatorService
    {
        /// <summary>
        /// Berechnet die abgedeckte Fläche als Prozentsatz der Gesamtgrundstückfläche
        /// </summary>
        /// <param name="route">Die zu analysierende Route</param>
        /// <param name="grid">Das Grid für das Routing</param>
        /// <param name="scoring">Scoring-Parameter für die Fläche</param>
        /// <returns>Ein Tupel bestehend aus dem Straffaktor und einer Liste verbreiterter Routen</returns>
        (double uncoveredAreaPercentage, List<Polygon2D> uncoveredCellRectangles) CalculateCoveredAreaPercentage(
            List<Point2D> route,
            TravelingSalesManGrid2D grid,
            UnderfloorHeatingResultScoring scoring);
    }
}
