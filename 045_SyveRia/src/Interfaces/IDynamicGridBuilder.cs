/*
 * Builds a dynamic grid for a space. It also returns the grid positions of the start point and of
 * each end point, so callers get both search ends in grid terms.
 */
using System.Collections.Generic;

using SyveRia.Models;
using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces
{
    public interface IDynamicGridBuilder
    {
        (DynamicGrid dynamicGrid, GridIndex startPtGridPos, List<GridIndex> endPtGridPositions) CreateDynamicGrid(
            AutoRouterSpace space, Point3<double> start, IEnumerable<Point3<double>> endPoints, McRoutingOptions options);
    }
}
