/*
 * Returns grid nodes by index and adds obstacles to the grid cells through UpdateGridCells. It
 * also exposes the cell maker service.
 */
using SyveRia.Models;

using System.Collections.Generic;

namespace SyveRia.Interfaces.AStar
{
    public interface ISpaceGridNodeProvider<TNode> where TNode : ISpaceGridNode
    {
        IGridCellMakerService GridCellMakerService { get; }
        TNode GetSpaceGridNodeAt(IGridIndex index);
        void UpdateGridCells(IEnumerable<Obstacle> addObstacles);
    }
}
