/*
 * Chooses how widely obstacles are shown, from none up to all.
 */
namespace UnderfloorHeating.BL.Enums
{
    public enum ObstacleVisualization
    {
        None,
        OnlyActiveRoomAndRoute,
        All
    }
}
