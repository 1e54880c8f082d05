using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using System.Collections.Generic;

namespace UnderfloorHeating.BL.Interfaces
{
    /// <summary>
    /// The percentages lie between 0 and 100; the path is returned alongside them.
    /// </summary>
    public interface IRoutePercentageCalculatorService
    {
        /// <summary>
        /// Bestimmt den Anteil ( 0 - 100%) im Verhältnis  Anzahl der Grid-Cell Wenden zur  weggelassenen  Grid-Cell ohne Wende
        /// </summary>
        public (double percentageDelta,
            double normalizedWithoutTurns,
            List<Point2D> path) CalculateRouteTurnCountPercentage(List<Point2D> route, TravelingSalesManGrid2D grid);
    }
}
