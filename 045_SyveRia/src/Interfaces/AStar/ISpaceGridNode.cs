namespace SyveRia.Interfaces.AStar
{
    /// <summary>
    /// Grid cell with cost, room data and passability.
    /// </summary>
    public interface ISpaceGridNode : ISpaceGridPosition
    {

        /// <summary>
        /// Cost for the cell. (The higher the work or energy
        /// required to traverse the node, the higher the cost.)
        /// </summary>
        double Cost { get; set; }
        /// <summary>
        /// If the cost is fixed, it will not be updated.
        /// Use this, when there is no need to double-check, if anything changes regarding
        /// cost, when creating the node.
        /// A good example of this, is when creating a node for a cell where there are no walls
        /// or other obstacles.
        /// </summary>
        bool FixedCost { get; set; }
        /// <summary>
        /// Room data of the cell, used for room-based weighting.
        /// </summary>
        string RoomType { get; set; }
        string RoomId { get; set; }
        /// <summary>
        /// IsPassable is used by some algorithms to check if the cell can be traversed.
        /// It is needed, when traversability does not correspond with cost.
        /// </summary>
        bool IsPassable { get; set; }
        /// <summary>
        /// Null until computed; caches the heuristic value.
        /// </summary>
        float? HeuristicValue { get; set; }
        /// <summary>
        /// Null until tested; caches whether this is an end node.
        /// </summary>
        bool? IsEndNode { get; set; }
    }
}
