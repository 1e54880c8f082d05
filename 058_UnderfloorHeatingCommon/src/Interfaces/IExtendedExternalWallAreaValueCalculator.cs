/*
 * Computes a value for each integer level of a grid's extended external wall area, starting from
 * the wall cell value; fading defaults to linear.
 */
namespace UnderfloorHeating.Common.Interfaces
{
    using System.Collections.Generic;
    using SyveRia.Enums;
    using SyveRia.Extensions;
    using SyveRia.Models.Geometry;

    public interface IExtendedExternalWallAreaValueCalculator
    {
        Dictionary<int, double> CalculateLevelValues(TravelingSalesManGrid2D grid, int extendedExternalWallArea, int externalWallCellValue, FadingValueType fadingType = FadingValueType.Linear);
    }
}
