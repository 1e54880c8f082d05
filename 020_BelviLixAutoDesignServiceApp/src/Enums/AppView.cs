/*
 * Enumerates the views the app can show; None is the zero default.
 */
namespace BelviLix.AutoDesign.ServiceApp.Enums
{
    public enum AppView
    {
        None,
        Empty,
        EventLogs,
        Space2D,
        Space3D,
        Settings
    }
}
