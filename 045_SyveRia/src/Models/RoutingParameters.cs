using SyveRia.Enums;

namespace SyveRia.Models
{
    /// <summary>
    /// The cell values and limits that steer the branch-and-bound room fill; properties that
    /// share name and type with the ML routing parameters are copied from them.
    /// </summary>
    public class RoutingParameters
    {
        public RoutingParameters()
        {
        }

        /// <summary>
        /// A copy of the other set's values.
        /// </summary>
        public RoutingParameters(RoutingParameters other)
        {
            Name = other.Name;
            PreferForwardNeighbor = other.PreferForwardNeighbor;
            WallCellValue = other.WallCellValue;
            PathNeighborCellValue = other.PathNeighborCellValue;
            ObstacleNeighborCellValue = other.ObstacleNeighborCellValue;
            PathFollowCellPreference = other.PathFollowCellPreference;
            PreferForwardValue = other.PreferForwardValue;
            ExternalWallCellValue = other.ExternalWallCellValue;
            MinCellsBeforeTurning = other.MinCellsBeforeTurning;
            MinCoveragePercentage = other.MinCoveragePercentage;
            MaxNumCellVisit = other.MaxNumCellVisit;
        }

        public string Name { get; set; }
        public bool PreferForwardNeighbor { get; set; } = true;
        public int WallCellValue { get; set; } = 1;
        public int PathNeighborCellValue { get; set; } = 4;
        public int ObstacleNeighborCellValue { get; set; } = 1;
        public PathFollowCellPreference PathFollowCellPreference { get; set; }
        public int PreferForwardValue { get; set; } = 1;
        public int ExternalWallCellValue { get; set; }
        public int MinCellsBeforeTurning { get; set; }
        public float MinCoveragePercentage { get; set; } = -0.25f;
        public int MaxNumCellVisit { get; set; } = -1;
    }
}
