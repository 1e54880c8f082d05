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
        List<(Int2 dir, Int2 lastPoint, int totalTurnsBefore, int lastDirTurns, int lastDirSegmentNumber, Int2 endOfSegment, List<Int2> segmentedRoute)> Segmentify(List<Int2> route);
    }
}
