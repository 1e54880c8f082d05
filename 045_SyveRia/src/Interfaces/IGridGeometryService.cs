using SyveRia.Enums;
using SyveRia.Models.Geometry;

using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Direction and turn geometry on grid cells, where +x is east and +y is north.
    /// </summary>
    public interface IGridGeometryService
    {
        /// <summary>
        /// Left, right or none for turning from dir1 into dir2.
        /// </summary>
        Direction GetTurnDirection(Int2 dir1, Int2 dir2);

        /// <summary>
        ///      Gets (grid normalized) direction to translate starting point to ending point.
        /// </summary>
        /// <param name="startPt">Starting point</param>
        /// <param name="endPt">Ending point</param>
        Int2 GetDirFromPoints(Int2 startPt, Int2 endPt);

        /// <summary>
        /// Steps along the path up to the coordinate.
        /// </summary>
        int DistanceAlongPath(List<Int2> path, Int2 coordinate);

        /// <summary>
        /// Gets the recent direction in the path: 
        /// </summary>
        /// <param name="path">Path of coordinates.</param>
        /// <returns>Recent direction vector (x,y) in the path.</returns>
        Int2 GetDir(List<Int2> path);

        /// <summary>
        /// Gets the previous direction: 
        /// </summary>
        /// <param name="path">Path of coordinates.</param>
        /// <param name="n">Previous n:nth direction. [0..n]</param>
        /// <returns>Previous direction vector (x,y) in the path.</returns>
        Int2 GetPreviousDir(List<Int2> path, int n = 0);

        /// <summary>
        ///  Method calculates the direction based on cell coordinates. It returns a unit vector that represents the direction
        /// you mentioned an increase in the x-coordinate represents "right" or "east," and an increase in the y-coordinate represents "top" or
        /// "north" on the grid.
        /// </summary>
        /// <param name="startPt">Start cell.</param>
        /// <param name="endPt">End cell.</param>
        /// <returns>Vector that represents the direction.</returns>
        Int2 GetDirectionFromCells(Int2 startPt, Int2 endPt);

        /// <summary>
        /// Returns the forward preferred cell, when the path has been showed to follow a reference path
        /// that goes diagonally.
        /// </summary>
        /// <param name="path">Path coordinates.</param>
        /// <param name="neighbors">Neighbor coordinates.</param>
        /// <returns>
        ///      Forward preferred (on distance) neighbor cell out of the <paramref name="neighbors">.
        ///      If there are not neighbors, then the current location is return.
        /// </returns>
        Int2 GetForwardPreferredCell(List<Int2> path, List<Int2> neighbors);
    }
}
