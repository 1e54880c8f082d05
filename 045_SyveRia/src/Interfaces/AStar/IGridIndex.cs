/*
 * Mutable integer X, Y and Z coordinates of a grid cell.
 */
namespace SyveRia.Interfaces.AStar
{
    public interface IGridIndex
    {
        int X { get; set; }
        int Y { get; set; }
        int Z { get; set; }
    }
}
