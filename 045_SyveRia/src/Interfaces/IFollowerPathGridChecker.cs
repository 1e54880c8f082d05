using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces.AStar;

using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Finds grid cells lying at a set distance beside reference paths.
    /// </summary>
    public interface IFollowerPathGridChecker
    {
        /// <summary>
        ///      Checks map and gives grid indices that correspond all the paths given.
        /// </summary>
        /// <param name="roomReferencePaths">Reference paths and the other rooms they pass through if relevant to the grid.</param>
        /// <param name="grid">Grid of searched space.</param>
        /// <param name="distanceToReferencePipe">Distance to the original "pipe" to follow from corresponding grid cell.</param>
        /// <returns>List of indices and what direction to the original pipe it is.</returns>
        List<(IGridIndex position, FollowPathPosition followPathPosition)> GetFollowerPathGridPositions(List<RoomReferencePaths> roomReferencePaths, SpaceGrid grid, double distanceToReferencePipe, FollowPathPosition followPathPosition);
    }
}
