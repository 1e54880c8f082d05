/*
 * Supplies the routing grid on demand.
 */
using SyveRia.Models.Grid;

namespace SyveRia.Interfaces
{
    public interface ISpaceRoutingGridProvider
    {
        SpaceRoutingGrid GetGrid();
    }
}
