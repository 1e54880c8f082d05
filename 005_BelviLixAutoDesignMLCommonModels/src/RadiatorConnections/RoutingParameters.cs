/*
 * Mutable settings object for radiator connection routing. It holds one cost weight per room type,
 * costs for preferring walls, bends and obstacles, a return route side and a confidence level, all
 * freely settable by callers.
 */
namespace BelviLix.AutoDesign.ML.Common.Models.RadiatorConnections
{
    public class RoutingParameters
    {
        /// <summary>
        /// Starts at 1. Every cost below and ConfidenceLevel have no initializer, so they start at
        /// 0 until a caller sets them.
        /// </summary>
        public int ReturnRouteSide { get; set; } = 1;
        public double KitchenCost { get; set; } 
        public double LivingRoomCost { get; set; }
        public double BedroomCost { get; set; }
        public double OfficeCost { get; set; }
        public double BathroomCost { get; set; }
        public double CorridorCost { get; set; }
        public double TechnicalCost { get; set; }
        public double StorageCost { get; set; }
        public double ColdStorageCost { get; set; }
        public double PreferWallsCost { get; set; }
        public double BendCost { get; set; }
        public double ObstacleCost { get; set; }
        public float ConfidenceLevel { get; set; }
    }
}
