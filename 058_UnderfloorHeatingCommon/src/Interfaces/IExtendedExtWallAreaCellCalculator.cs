/*
 * Returns sets of grid cells keyed by an integer, worked out from a grid, the starting external
 * wall cells and an extended area size.
 */
namespace UnderfloorHeating.Common.Interfaces
{
    using System.Collections.Generic;
    using SyveRia.Extensions;
    using SyveRia.Models.Geometry;

    public interface IExtendedExtWallAreaCellCalculator
    {
        Dictionary<int, HashSet<Int2>> InferExtendedWallAreaCells(TravelingSalesManGrid2D grid, HashSet<Int2> startingExternalWallCells, int extendedExternalWallArea);
    }
}
