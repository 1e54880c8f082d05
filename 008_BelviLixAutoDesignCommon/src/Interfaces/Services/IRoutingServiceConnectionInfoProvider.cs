/*
 * Reads connection info for a host share id, given a timeout in milliseconds.
 */
using BelviLix.AutoDesign.Common.Models;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    public interface IRoutingServiceConnectionInfoProvider
    {
        RoutingServiceConnectionInfo ReadConnectionInfo(DataShareId hostId, int timeoutMs);
    }
}
