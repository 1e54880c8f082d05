using System.Collections.Generic;

namespace SyveRia.Models.Geometry
{
    /// <summary>
    /// Distance helpers on grid cells.
    /// </summary>
    public static class CommonTools
    {
        /// <summary>The straight-line distance between two cells.</summary>
        public static double GetMagnitude(Int2 a, Int2 b) => a.DistanceTo(b);

        /// <summary>The index of the cell nearest to the point; -1 for an empty list.</summary>
        public static int GetClosestIndex(List<Int2> cells, Int2 point)
        {
            var closest = -1;
            var best = double.MaxValue;
            for (var i = 0; i < cells.Count; i++)
            {
                var distance = GetMagnitude(cells[i], point);
                if (distance < best)
                {
                    best = distance;
                    closest = i;
                }
            }
            return closest;
        }
    }
}
