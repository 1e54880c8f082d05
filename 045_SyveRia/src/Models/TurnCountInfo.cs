using System.Collections.Generic;
using SyveRia.Models.Geometry;

namespace SyveRia.Models
{
    /// <summary>
    /// The turns of a grid route: its straight runs, the cells where it turns once, and each
    /// turn cell with its cost factor.
    /// </summary>
    public class TurnCountInfo
    {
        public List<RouteTurnPointInfo> RouteInfo { get; set; }
        public List<Int2> SingleTurnCells { get; set; }
        public List<(Int2 turnPointCell, double turnCostFactor)> TurnPointInfos { get; set; }
    }
}
