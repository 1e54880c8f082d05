/*
 * Contract for loading a routing settings view model from a named file.
 */
namespace UfhRoute2DViewer.Interfaces
{
    using System.Windows;
    using UnderfloorHeating.UI.ViewModels;

    public interface IRoutingSettingsReader
    {
        RoutingSettingsVm ReadSettings(string file_name);
    }
}
