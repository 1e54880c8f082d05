/*
 * Carries one grid cell's routing state: its position, passability, cost, room data and optional
 * search values.
 */
using System.Diagnostics;
using SyveRia.Interfaces.AStar;

namespace SyveRia.Extensions
{
    /// <summary>
    /// The debugger view and ToString both show only the grid position, as x, y, z.
    /// </summary>
    [DebuggerDisplay("({Position.X}, {Position.Y}, {Position.Z})")]
    public class SpaceGridNode : ISpaceGridNode, ISpaceGridPosition
    {
        public double Cost { get; set; }

        public bool FixedCost { get; set; }
        public string RoomType { get; set; }
        public string RoomId { get; set; }
        public IGridIndex Position { get; set; }
        public bool IsPassable { get; set; }
        public float? HeuristicValue { get; set; }
        public bool? IsEndNode { get; set; }

        public override string ToString()
        {
            return $"{Position.X}, {Position.Y}, {Position.Z}";
        }
    }
}
