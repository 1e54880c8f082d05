/*
 * Declares a single-method contract that takes an InitialRadiatorOrderServiceParameters object and
 * returns an InitialRadiatorOrderServiceResult, so callers need only these two model types.
 */
using RadiatorConnections.BL.Models;
using SyveRia.Models;
using MoreLinq;
using RadiatorConnections.BL.Models.Internal;
using RadiatorConnections.BL.Models.Internal.Results;

namespace RadiatorConnections.BL.Interfaces.Internal
{
    public interface IInitialRadiatorOrderService
    {
        InitialRadiatorOrderServiceResult GetInitialRadiatorOrder(InitialRadiatorOrderServiceParameters parameters);
    }
}
