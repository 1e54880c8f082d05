using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Counts cells needed to cover a space of the given size.
    /// </summary>
    public interface IGridDimensionCalculator
    {
        /// <summary>
        ///      Calculates how many rows, columns and levels (z) are needed to
        ///      cover the whole space.
        /// </summary>
        /// <param name="gridLength"></param>
        /// <param name="size"></param>
        /// <param name="is2D"></param>
        /// <returns>Rows, Columns and Levels.</returns>
        (int gridWidth, int gridDepth, int gridHeight) GetGridDimensions(double gridLength, Point3<double> size, bool is2D);
    }
}
