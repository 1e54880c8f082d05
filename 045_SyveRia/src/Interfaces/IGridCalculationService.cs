using SyveRia.Enums;
using SyveRia.Models.Geometry;

using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Turn and distance helpers on grid coordinates.
    /// </summary>
    public interface IGridCalculationService
    {
        /// <summary>
        ///      Gets the direction for the turn to take the second path direction (<paramref name="dir2"/>).
        /// </summary>
        /// <param name="dir1">Direction 1.</param>
        /// <param name="dir2">Direction 2.</param>
        /// <returns>
        ///      Direction of the turn to take the turn in <paramref name="dir2"/>. Left, right or none.
        /// </returns>
        Direction GetRelativeTurnDirection(Int2 dir1, Int2 dir2);

        /// <summary>
        /// Neighbor offset from start toward end.
        /// </summary>
        Int2 GetRelativeNeighboringCoordinatesForPoint(Int2 startPt, Int2 endPt);
        /// <summary>
        /// Steps along the path up to the coordinate.
        /// </summary>
        int DistanceAlongPath(List<Int2> path, Int2 coordinate);
        /// <summary>
        /// Direction of the final path segment.
        /// </summary>
        Int2 GetLastPathSegmentDirection(List<Int2> path);
        /// <summary>
        /// Coordinates of end relative to start.
        /// </summary>
        Int2 GetRelativeCoordinatesForPoint(Int2 startPt, Int2 endPt);
        /// <summary>
        ///      Returns the forward preferred cell.
        /// </summary>
        /// <param name="path">Path coordinates.</param>
        /// <param name="neighbors">Neighbor coordinates.</param>
        /// <returns>
        ///      Forward preferred (on distance) neighbor cell. If there are not neighbors, then
        ///      the current location is return.
        /// </returns>
        Int2 GetForwardPreferredCellForLastPathSegment(List<Int2> path, List<Int2> neighbors);
    }
}
