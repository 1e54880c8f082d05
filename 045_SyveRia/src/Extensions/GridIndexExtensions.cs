using System;
using SyveRia.Interfaces.AStar;

namespace SyveRia.Extensions
{
    public static class GridIndexExtensions
    {
        /// <summary>The number of axis steps between two cells.</summary>
        public static int DistanceTo(this IGridIndex from, IGridIndex to) =>
            Math.Abs(to.X - from.X) + Math.Abs(to.Y - from.Y) + Math.Abs(to.Z - from.Z);

        /// <summary>The step from another cell to this one, each axis reduced to -1, 0 or 1.</summary>
        public static (int x, int y, int z) GetDirection(this IGridIndex to, IGridIndex from) =>
            (Math.Sign(to.X - from.X), Math.Sign(to.Y - from.Y), Math.Sign(to.Z - from.Z));
    }
}
