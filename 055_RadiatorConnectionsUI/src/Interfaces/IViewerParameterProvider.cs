/*
 * Supplies parameters as an untyped object, so consumers must cast the result.
 */
namespace RadiatorConnections.UI.Interfaces
{
    public interface IViewerParameterProvider
    {
        object GetParameters();
    }
}
