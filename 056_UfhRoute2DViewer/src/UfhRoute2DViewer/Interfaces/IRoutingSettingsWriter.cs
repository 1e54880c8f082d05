/*
 * Contract for saving a routing settings view model to a named file.
 */
namespace UfhRoute2DViewer.Interfaces
{
    using UnderfloorHeating.UI.ViewModels;

    public interface IRoutingSettingsWriter
    {
        void WriteSettings(RoutingSettingsVm settings, string file_name);
    }
}
