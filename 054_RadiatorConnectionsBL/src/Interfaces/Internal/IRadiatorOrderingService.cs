/*
 * Declares one method returning a named tuple of two RadiatorOrderingResult values, TrueOrder and
 * ShortestOrder, for a radiator list and RadiatorOrderingData; numberOfFixedRads defaults to 0 and
 * may be omitted.
 */
using System.Collections.Generic;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Internal;
using RadiatorConnections.BL.Models.Internal.Results;

namespace RadiatorConnections.BL.Interfaces.Internal
{
    public interface IRadiatorOrderingService
    {
        (RadiatorOrderingResult TrueOrder, RadiatorOrderingResult ShortestOrder) InferRadiatorOrdering(List<Radiator> radiators, RadiatorOrderingData data, int numberOfFixedRads = 0);
    }
}
