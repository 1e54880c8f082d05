/*
 * Operation names: handshake, status, error handling, exit and the two routing kinds.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum MADMethod
    {
        None,
        Handshake,
        Status,
        HandleError,
        Exit,
        RouteRadiatorConnections,
        RouteUnderfloorHeating,
    }
}
