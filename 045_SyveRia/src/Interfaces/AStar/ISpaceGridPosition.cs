/*
 * Anything placed on the grid exposes its integer cell index.
 */
namespace SyveRia.Interfaces.AStar
{
    public interface ISpaceGridPosition
    {
        IGridIndex Position { get; }
    }
}
