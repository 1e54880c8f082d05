/*
 * Bundles the input to FindRoutes: routing space, radiators to connect and options.
 */
using SyveRia.Models;
using System.Collections.Generic;

namespace RadiatorConnections.BL.Models.Parameters
{
    public class RadiatorConnectionsRouteParameters
    {
        public AutoRouterSpace Space { get; set; }
        public IEnumerable<Radiator> Radiators { get; set; }

        public RadiatorConnectionOptions Options { get; set; }
    }
}
