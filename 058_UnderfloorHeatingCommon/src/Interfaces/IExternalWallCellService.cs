namespace UnderfloorHeating.Common.Interfaces
{
    using System.Collections.Generic;
    using MathNet.Spatial.Euclidean;
    using SyveRia.Extensions;
    using SyveRia.Models.Geometry;
    using UnderfloorHeating.Common.Models;

    /// <summary>
    /// Finds grid cells and corners along external walls. The cell sets depend on the same
    /// pipeDistance grid used for outside cells.
    /// </summary>
    public interface IExternalWallCellService
    {
        /// <summary>
        /// Finds the external wall cells.
        /// </summary>
        /// <param name="roomDimensionData">The room dimension data.</param>
        /// <param name="pipeDistance">The pipe distance.</param>
        /// <param name="outsideCells">The outside cells.</param>
        /// <param name="externalWalls">The external walls.</param>
        /// <returns>External wall cells.</returns>
        HashSet<Int2> GetExternalWallCells(RoomDimensionData roomDimensionData, double pipeDistance, HashSet<Int2> outsideCells, List<ExternalWall> externalWalls);

        /// <summary>
        /// Gets the external wall corners.
        /// </summary>
        /// <param name="externalWalls">The external walls.</param>
        /// <returns>External wall corners.</returns>
        List<Point2D> GetExternalWallCorners(List<ExternalWall> externalWalls);

        /// <summary>
        /// Gets the external wall corner cells.
        /// </summary>
        /// <param name="externalWalls">The external walls.</param>
        /// <param name="externalWallCells">The external wall cells.</param>
        /// <param name="gridObj">The grid object.</param>
        /// <returns>External wall corner cells.</returns>
        List<Int2> GetExternalWallCornerCells(List<ExternalWall> externalWalls, List<HashSet<Int2>> externalWallCells, TravelingSalesManGrid2D gridObj);
    }
}
