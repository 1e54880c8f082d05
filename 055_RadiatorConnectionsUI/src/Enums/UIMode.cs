/*
 * Declares eight modes; None is 0, so an unset field holds it.
 */
namespace RadiatorConnections.UI.Enums
{
    public enum UIMode
    {
        None,
        PlainView,
        ViewWithOptions,
        DeveloperMode,
        Automatic,
        DesignateRoutes,
        ModifyRoutes,
        DisplayResults
    }
}
