using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Models.Grid;

namespace UnderfloorHeating.Common.Extensions
{
    public static class GridCellExtensions
    {
        /// <summary>
        /// The centre points of the cells, in path order.
        /// </summary>
        public static List<Point2D> ToPoint2Ds(this IEnumerable<GridCell> cells) =>
            cells.Select(c => c.Point.Value).ToList();
    }
}
