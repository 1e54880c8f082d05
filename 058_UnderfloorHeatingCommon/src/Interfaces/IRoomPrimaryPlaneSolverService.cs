/*
 * Returns the planes bounding a room, computed from the room and its external walls.
 */
namespace UnderfloorHeating.Common.Interfaces
{
    using System.Collections.Generic;
    using MathNet.Spatial.Euclidean;
    using SyveRia.Models;
    using UnderfloorHeating.Common.Models;

    public interface IRoomPrimaryPlaneSolverService
    {
        List<Plane> GetRoomPrimaryBoundaryPlanes(AutoRouterRoom room, List<ExternalWall> externalWalls);
    }
}
