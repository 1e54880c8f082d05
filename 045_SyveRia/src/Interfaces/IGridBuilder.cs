/*
 * Builds the routing grid for a space from a start point, a target and routing options.
 */
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Grid;

namespace SyveRia.Interfaces
{
    public interface IGridBuilder
    {
        SpaceRoutingGrid CreateSpaceGrid(AutoRouterSpace space, Point3<double> start, IRoutingTarget target, McRoutingOptions options);
    }
}
