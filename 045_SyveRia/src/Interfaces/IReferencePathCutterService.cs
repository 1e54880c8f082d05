using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Models;

using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Splits reference paths by room, keeping pipe diameter in account.
    /// </summary>
    public interface IReferencePathCutterService
    {
        /// <summary>
        /// Gets dictionary of points by id of the room containing them.
        /// </summary>
        /// <param name="referencePaths">Points in the reference paths.</param>
        /// <param name="pipeDiameter">Pipe diameter.</param>
        /// <param name="rooms">Rooms to which the points must be added.</param>
        /// <returns>Reference paths in each room in the rooms parameter.</returns>
        List<RoomReferencePaths> GetRoomPaths(
            IEnumerable<IEnumerable<Point3D>> referencePaths,
            double pipeDiameter,
            IEnumerable<AutoRouterRoom> rooms);
    }
}
