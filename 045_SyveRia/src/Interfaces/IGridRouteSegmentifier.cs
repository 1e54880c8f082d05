using SyveRia.Models.Geometry;

using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Splits a route into straight segments with turn counts.
    /// </summary>
    public interface IGridRouteSegmentifier
    {
        /// <summary>
        ///      Calculates segments from the route.
        /// </summary>
        /// <param name="route"></param>
        /// <returns>
        ///      <dir, lastPoint, totalTurnsBefore, lastDirTurns, lastDirSegmentNumber, endOfSegment, segmentedRoute>
        /// </returns>
        List<(Int2 Start, Int2 End, int Length, int StartSegmentNode, int EndSegmentNode, Int2 Dir, List<Int2> RouteCells)> Segmentify(List<Int2> route);
    }
}
