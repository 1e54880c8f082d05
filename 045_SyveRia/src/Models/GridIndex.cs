using SyveRia.Interfaces.AStar;

namespace SyveRia.Models
{
    /// <summary>
    /// A cell position in a 3D routing grid; equal when X, Y and Z are equal.
    /// </summary>
    public class GridIndex : IGridIndex, ISpaceGridPosition
    {
        public GridIndex(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }

        public IGridIndex Position => this;

        public override bool Equals(object obj) => obj is IGridIndex o && o.X == X && o.Y == Y && o.Z == Z;

        public override int GetHashCode() => (X * 397 ^ Y) * 397 ^ Z;

        public override string ToString() => $"({X}, {Y}, {Z})";
    }
}
