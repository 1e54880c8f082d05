using System.Collections.Generic;
using RadiatorConnections.BL.Models.Parameters;
using RadiatorConnections.UI.Enums;

namespace RadiatorConnections.UI.Models
{
    /// <summary>
    /// What the viewer shows: the routing parameters, the order weight of each room type, and the
    /// viewer's mode and title.
    /// </summary>
    public class RadiatorConnectionsRouteViewerParameters
    {
        public RadiatorConnectionsRouteParameters Parameters { get; set; }
        public Dictionary<string, int> RoomOrderWeights { get; set; }
        public UIMode ViewerMode { get; set; }
        public string ViewerTitle { get; set; }
    }
}
