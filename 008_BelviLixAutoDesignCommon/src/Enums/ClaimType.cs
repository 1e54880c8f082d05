/*
 * Names the permissions an app can hold. The claims service receives a set of these for each app
 * type.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum ClaimType
    {
        None,
        ServiceAppAccess,
        CloseServiceApp,
        HandshakeWithService,
        ServiceStatus,
        RadiatorConnectionsView,
        UnderfloorHeatingView,
        RadiatorConnectionsRoute,
        UnderfloorHeatingRoute
    }
}
