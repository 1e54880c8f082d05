using System.Collections.Generic;
using System.Linq;
using SyveRia.Extensions;
using SyveRia.Models.Geometry;

namespace SyveRia.Models
{
    /// <summary>
    /// The state of one branch-and-bound room fill: the grid and its cell sets, the turn costs and
    /// limits, and the entry, start and end cells found while routing.
    /// </summary>
    public class HamiltonianBbAlgorithmData
    {
        /// <summary>
        /// Which cells count as neighbours: the four beside a cell, or all eight around it.
        /// </summary>
        public enum NeighbourhoodType
        {
            VonNeumann = 4,
            Moore = 8,
        }

        public TravelingSalesManGrid2D Grid { get; set; }
        public RoutingParameters RoutingControlParams { get; set; }
        public double LeftTurnCost { get; set; }
        public double RightTurnCost { get; set; }
        public double MinCoveredAreaM2 { get; set; }
        public bool FollowAfterOneRound { get; set; }
        public bool StopOnFirstResult { get; set; }
        public bool IsPathDoubleRow { get; set; }
        public int MaxTimeMs { get; set; }
        public int UserTimeOutMs { get; set; }
        public Dictionary<Int2, double> CellAreas { get; set; } = new Dictionary<Int2, double>();
        public HashSet<Int2> CellsNearExternalWalls { get; set; } = new HashSet<Int2>();
        public HashSet<Int2> NearWallCoordinates { get; set; } = new HashSet<Int2>();
        public HashSet<Int2> Obstacles { get; set; } = new HashSet<Int2>();
        public Dictionary<int, HashSet<Int2>> ExtendedExternalWallAreaCells { get; set; } = new Dictionary<int, HashSet<Int2>>();
        public Dictionary<int, double> ExtendedExternalWallAreaLevelValues { get; set; } = new Dictionary<int, double>();

        public Int2 EnterPoint { get; set; }
        public Int2 StartPoint { get; set; }
        public int EnterPointEdgeID { get; set; }
        public List<Int2> RoomPoints { get; set; } = new List<Int2>();
        public List<Int2> ValidEndNeighbors { get; set; } = new List<Int2>();
        public bool PathFollowingIsInUse { get; set; }

        /// <summary>
        /// The value of the extended external-wall level that holds the cell; 0 outside every level.
        /// </summary>
        public double GetExtendedExternalWallAreaCellValue(Int2 cell)
        {
            var level = ExtendedExternalWallAreaCells?.FirstOrDefault(l => l.Value.Contains(cell));
            if (level?.Value == null) return 0;
            return ExtendedExternalWallAreaLevelValues != null && ExtendedExternalWallAreaLevelValues.TryGetValue(level.Value.Key, out var value) ? value : 0;
        }
    }
}
