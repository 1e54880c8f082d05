using SyveRia.Enums;
using SyveRia.Models;
using SyveRia.Models.Geometry;

using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Cell scoring and direction helpers for the branch and bound fill.
    /// </summary>
    public interface ICellService
    {
        /// <summary>
        /// Gets cell value.
        /// </summary>
        /// <param name="cellPosition">Cell position</param>
        /// <param name="cell">Cell location</param>
        /// <param name="data">BB instance</param>
        /// <returns>Cell value</returns>
        double GetCellValueFromPosition(CellPosition cellPosition, Int2 cell, HamiltonianBbAlgorithmData data);

        /// <summary>
        /// Gets cell position.
        /// </summary>
        /// <param name="coordinate">Cell location</param>
        /// <param name="path">Path</param>
        /// <param name="data">BB data object</param>
        /// <returns>Cell position</returns>
        CellPosition GetCellPosition(Int2 coordinate, List<Int2> path, HamiltonianBbAlgorithmData data);

        /// <summary>
        ///      Gets (grid normalized) direction to translate starting point to ending point.
        /// </summary>
        /// <param name="startPt">Starting point</param>
        /// <param name="endPt">Ending point</param>
        Int2 GetDirFromPoints(Int2 startPt, Int2 endPt);
        /// <summary>
        /// Tests whether two cells count as near each other.
        /// </summary>
        bool PointIsNearPoint(Int2 p1, Int2 p2);
    }
}
