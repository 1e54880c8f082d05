/*
 * Declares one method that builds a PointSet from RadiatorPointSetProperties; the IRoomFinder
 * argument is optional and defaults to null.
 */
using SyveRia.Interfaces;
using SyveRia.Models.Geometry;
using RadiatorConnections.BL.Models;

namespace RadiatorConnections.BL.Interfaces.Internal
{
    public interface IRadiatorPointSetProviderService
    {
        PointSet AreaPointSetByRadiator(RadiatorPointSetProperties psetProps, IRoomFinder roomFinder = null);
    }
}
