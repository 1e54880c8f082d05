using SyveRia.Extensions;
using MathNet.Spatial.Euclidean;
using System.Collections.Generic;
using UnderfloorHeating.BL.Models;

namespace UnderfloorHeating.BL.Services
{
    /// <summary>
    /// Schnittstelle für die Berechnung des Prozentsatzes von Wendemanövern in einer Route
    /// </summary>
    public interface IRouteTurnPercentageCalculatorService
    {
        /// <summary>
        /// Berechnet den Prozentsatz der Wendemanöver basierend auf der Abweichung
        /// von der direkten Route entlang der Rasterzellen.
        /// </summary>
        /// <param name="route">Die zu analysierende Route</param>
        /// <param name="grid">Das 2D-Raster, auf dem die Route basiert</param>
        /// <param name="factorForAdjacentTurns">Straffaktor für Wenden 
        ///     90 Grad ~ 1
        ///     +/- 45 Grad ~ 0.5</param>
        /// <returns>Ergebnisobjekt mit Strafwert, Normalisierten Strafwert, optimaler Route und adjusted Route</returns>
        RouteTurnPercentageInfo CalculateRouteTurnCountPercentage(List<Point2D> route, TravelingSalesManGrid2D grid, double factorForAdjacentTurns);
    }
}
