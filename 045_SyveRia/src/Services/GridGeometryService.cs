namespace SyveRia.Services
{
    using SyveRia.Enums;
    using SyveRia.Interfaces;
    using SyveRia.Models.Geometry;
    using MoreLinq.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class GridGeometryService : IGridGeometryService
    {
        /// <summary>
        /// GetTurnDirection calculates the direction to turn to from dir1 to move on dir2.
        ///      Forward:    Facing the same axis direction (x; y)
        ///      Right:      Turning right  facing the same axis (x; y)
        ///      Left:       Turning left   facing the same axis (x; y)
        ///                e.g.: dir1:  [0, 1], dir2:  [1, 1] => GetTurnDirection => Left
        ///                      dir1:  [1, 0], dir2: [0, -1] => GetTurnDirection => Right
        ///                      dir1: [-1, 1], dir2: [1, -1] => GetTurnDirection => Forward
        /// </summary>
        /// <param name="dir1"> The direction to be on </param>
        /// <param name="dir2"> The direction to calculate the rotation to switch to from dir1 </param>
        /// <returns> The turn direction enum value </returns>
        public Direction GetTurnDirection(Int2 dir1, Int2 dir2)
        {
            // Input directions are expected to be unit grid steps. Checks are made in order, so a
            // diagonal dir1 is classed by its X sign first.
            if (dir1.X == 1)
            {
                switch (dir2.Y)
                {
                    case 1: return Direction.Left;
                    case -1: return Direction.Right;
                    default: return Direction.Forward;
                }
            }

            if (dir1.X == -1)
            {
                switch (dir2.Y)
                {
                    case 1: return Direction.Right;
                    case -1: return Direction.Left;
                    default: return Direction.Forward;
                }
            }

            if (dir1.Y == 1)
            {
                switch (dir2.X)
                {
                    case 1: return Direction.Right;
                    case -1: return Direction.Left;
                    default: return Direction.Forward;
                }
            }

            if (dir1.Y == -1)
            {
                switch (dir2.X)
                {
                    case 1: return Direction.Left;
                    case -1: return Direction.Right;
                    default: return Direction.Forward;
                }
            }
            // Reached only when dir1 is (0,0).
            return Direction.Stay;
        }

        /// <summary>
        /// Reduces the difference between two points to a per-axis sign. For example, (3,5) to
        /// (7,2) gives (1,-1).
        /// </summary>
        public Int2 GetDirFromPoints(Int2 startPt, Int2 endPt)
        {
            // ---- Get direction
            // -- X dir
            var dirX = endPt.X - startPt.X; // compare the 2 points

            if (dirX != 0)
            {
                dirX = dirX / Math.Abs(dirX); // normalize
            }

            // -- Y dir
            var dirY = endPt.Y - startPt.Y;
            if (dirY != 0)
            {
                dirY = dirY / Math.Abs(dirY);
            }

            return new Int2(dirX, dirY);
        }

        /// <summary>
        /// Counts the distance from the coordinate to cells
        /// </summary>
        /// <param name="path">path to iterate on</param>
        /// <param name="coordinate">Cell where we count from</param>
        /// <returns>Returns the distance from coordinate to last cell of path</returns>
        public int DistanceAlongPath(List<Int2> path, Int2 coordinate)
        {
            if (coordinate == null)
            {
                return 0;
            }
            if (!path.Contains(coordinate))
            {
                throw new ArgumentException("Coordinate is not in path");
            }

            // Counts cells from the end of the path back to the first match, including that match.
            // For example, a coordinate that is the last cell gives 1.
            return path.AsEnumerable().Reverse().TakeUntil(cell => cell.X == coordinate.X && cell.Y == coordinate.Y).Count();
        }


        /// <summary>
        /// Returns the direction of the last 2 cells in path
        /// </summary>
        /// <param name="path">Path to get dir from</param>
        /// <returns>Returns the dir. If path count less than 2, returns (0,0) </returns>
        public Int2 GetDir(List<Int2> path)
        {
            if (path.Count < 2)
            {
                return new Int2(0, 0);
            }
            var prevCell = path.ElementAt(path.Count - 2);
            var currentCell = path.Last();
            return GetDirectionFromCells(prevCell, currentCell);
        }

        /// <summary>
        /// Returns the nth direction of the last nth 2 cells in path
        /// </summary>
        /// <param name="path">Path to get dir from</param>
        /// <returns>Returns the dir. If path count less than 2, returns (0,0) </returns>
        public Int2 GetPreviousDir(List<Int2> path, int n = 0)
        {
            // n steps back from the end. For example, n = 1 gives the direction between the
            // third-to-last and second-to-last cells.
            if (path.Count < 2 + n)
            {
                return new Int2(0, 0);
            }
            var prevCell = path.ElementAt(path.Count - 2 - n);
            var currentCell = path.ElementAt(path.Count - 1 - n);
            return GetDirectionFromCells(prevCell, currentCell);
        }


        /// <summary>
        /// Returns the direction from the two cells
        /// </summary>
        /// <param name="startPt">Start/Prev point in Int2 value from the grid</param>
        /// <param name="endPt">End/Current point of Int2 value from the grid</param>
        public Int2 GetDirectionFromCells(Int2 startPt, Int2 endPt)
        {
            // Returns the raw difference, not normalized, so non-adjacent cells give steps larger
            // than one.
            return new Int2(endPt.X - startPt.X, endPt.Y - startPt.Y);
        }

        /// <summary>
        /// Returns the cell one step straight ahead of the path end; the neighbor list is not
        /// consulted, so the cell may be blocked or off the grid.
        /// </summary>
        public Int2 GetForwardPreferredCell(List<Int2> path, List<Int2> neighbors)
        {
            if (path.Count < 2)
            {
                return null;
            }
            var currentCell = path.Last();
            var dir = GetDir(path);
            return new Int2(currentCell.X + dir.X, currentCell.Y + dir.Y);
        }


    }
}
