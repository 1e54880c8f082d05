namespace UnderfloorHeating.Common.Interfaces
{
    using System.Collections.Generic;
    using SyveRia.Models.Geometry;
    using UnderfloorHeating.Common.Models;

    /// <summary>
    /// Outside cells are computed first; the wall, obstacle and external wall services take this
    /// set as input.
    /// </summary>
    public interface IOutsideCellService
    {
        /// <summary>
        /// Finds cell indices outside the initial 2 dimensional bounding box shape.
        /// </summary>
        /// <param name="roomDimensionData">Dimensions of the room in Int2 structure.</param>
        /// <param name="pipeDistance">Distance between pipes.</param>
        /// <returns>Sparse list representation of the HashSet of cell indices.</returns>
        HashSet<Int2> GetOutsideCells(RoomDimensionData roomDimensionData, double pipeDistance);
    }
}
