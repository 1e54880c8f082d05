/*
 * Lists three routing algorithm choices as plain enum values.
 */
namespace UnderfloorHeating.BL.Enums
{
    public enum RoutingAlgorithm
    {
        AStarOneLoopAtTime,
        MazePledge,
        LawnMilling
    }
}
