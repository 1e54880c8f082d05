/*
 * Contract for opening the viewer, optionally starting from a parameter file.
 */
namespace UfhRoute2DViewer.Interfaces
{
    using System.Windows;
    using System.Windows.Controls;

    public interface IUfhDemoViewerManager
    {
        void ShowViewer(string parameterFileName = null);
    }
}
