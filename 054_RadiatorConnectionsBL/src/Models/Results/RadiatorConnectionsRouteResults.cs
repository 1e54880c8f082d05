/*
 * Holds alternative route solutions with an active index and the routing time. ActiveResult
 * returns null for a null or empty list or an out-of-range index, and otherwise the selected
 * entry.
 */
using RadiatorConnections.BL.Models.Internal.Results;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RadiatorConnections.BL.Models.Results
{
    public class RadiatorConnectionsRouteResults
    {
        public RadiatorConnectionsRouteResults()
        {
            this.Results = new List<RadiatorConnectionsRouteResult>();
        }
        public List<RadiatorConnectionsRouteResult> Results { get; set; }

        public bool ResultsFound => this.Results?.Any() == true;

        public int ActiveResultIndex { get; set; } = 0;
        public long RoutingTimeMs { get; set; }

        /// <summary>
        /// Example: with three results, index 2 gives the last one and index 3 or −1 gives null.
        /// </summary>
        public RadiatorConnectionsRouteResult ActiveResult => (!ResultsFound || ActiveResultIndex < 0 || ActiveResultIndex >= this.Results.Count) ? null : this.Results.ElementAt(ActiveResultIndex);


    }


}
