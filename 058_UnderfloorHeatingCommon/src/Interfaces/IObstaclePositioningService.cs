namespace UnderfloorHeating.Common.Interfaces
{
    using System.Collections.Generic;
    using SyveRia.Models;
    using SyveRia.Models.Geometry;
    using UnderfloorHeating.Common.Models;

    /// <summary>
    /// Places obstacles onto the cell model before obstacle cells are computed.
    /// </summary>
    public interface IObstaclePositioningService
    {
        /// <summary>
        /// This function is positioning the obstacles to the init part rectangle model as holes. It also is controlling if obstacle should be rotated or not and does the rotations here.
        /// </summary>
        /// <param name="roomDimensionData">Room dimension data in Int2.</param>
        /// <param name="pipeDistance">Pipe distance.</param>
        /// <param name="outsideCells">Cell indices for outside.</param>
        /// <param name="externalWallPts">Cell indices for external wall.</param>
        /// <param name="nearWallCellPts">Cell indices for near wall cells.</param>
        /// <param name="obstacles">Wall, door and window holes.</param>
        /// <returns>Obstacles with fixed positions.</returns>
        List<Obstacle> PositionObstacles(RoomDimensionData roomDimensionData, double pipeDistance, HashSet<Int2> outsideCells, HashSet<Int2> externalWallPts, HashSet<Int2> nearWallCellPts, List<Obstacle> obstacles);
    }
}
