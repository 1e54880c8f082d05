/*
 * Mutable settings object for underfloor heating routing. It holds grid cell values, forward and
 * turning preferences, a start point, coverage and visit limits, and a name.
 */
namespace BelviLix.AutoDesign.ML.Common.Models.UnderfloorHeating
{
    public class RoutingParameters
    {
        public bool PreferForwardNeighbor { get; set; } = true;
        public int WallCellValue { get; set; } = 1;
        public int PathNeighborCellValue { get; set; } = 4;
        public int ObstacleNeighborCellValue { get; set; } = 1;
        /// <summary>
        /// Has no initializer, so it starts at 0, as do ExternalWallCellValue and
        /// MinCellsBeforeTurning.
        /// </summary>
        public int PathFollowCellPreference { get; set; }
        public int PreferForwardValue { get; set; } = 1;
        public int ExternalWallCellValue { get; set; }
        public int MinCellsBeforeTurning { get; set; }
        /// <summary>
        /// Stays null until a caller assigns an array.
        /// </summary>
        public float[] StartPoint { get; set; }
        public float MinCoveragePercentage { get; set; } = -0.25f;
        public int MaxNumCellVisit { get; set; } = -1;
        public string Name { get; set; } = "MLParams";
    }
}
