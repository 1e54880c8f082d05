using System;
using RadiatorConnections.BL.Interfaces;
using RadiatorConnections.BL.Models.Results;
using RadiatorConnections.UI.Enums;
using RadiatorConnections.UI.Interfaces;
using RadiatorConnections.UI.Models;
using RadiatorConnections.UI.ViewModels;

namespace RadiatorConnections.UI.Services
{
    /// <summary>
    /// Opens the viewer window over a main view model and raises ViewerLoaded and ViewerClosed from
    /// that window's own events.
    /// </summary>
    public class ViewerManager : IViewerManager
    {
        private readonly IRadiatorConnectionsRouteFinderService _routeFinderService;
        private MainViewModel _mainViewModel;

        public event EventHandler ViewerClosed;
        public event EventHandler ViewerLoaded;

        public ViewerManager(IRadiatorConnectionsRouteFinderService routeFinderService)
        {
            _routeFinderService = routeFinderService;
        }

        /// <summary>
        /// True when the viewer was closed with results routed in it and accepted.
        /// </summary>
        public bool HasUpdatedRoutingResult => _mainViewModel?.HasUpdatedRoutingResult == true;

        public void ShowViewer(IViewerParameterProvider vpp, UIMode mode, string title, bool showAsDialog)
        {
            var parameters = vpp?.GetParameters() as RadiatorConnectionsRouteViewerParameters;
            _mainViewModel = new MainViewModel(new SharedValuesViewModel(), _routeFinderService, parameters, mode);
            var window = new MainWindow(_mainViewModel) { Title = title ?? parameters?.ViewerTitle ?? string.Empty };
            window.Loaded += (sender, args) => ViewerLoaded?.Invoke(this, EventArgs.Empty);
            window.Closed += (sender, args) => ViewerClosed?.Invoke(this, EventArgs.Empty);
            if (showAsDialog)
                window.ShowDialog();
            else
                window.Show();
        }

        /// <summary>
        /// Shows results routed outside the viewer; they become the viewer's original results.
        /// </summary>
        public void ApplyRoutingResults(RadiatorConnectionsRouteResults results)
        {
            _mainViewModel?.ApplyRoutingResults(results);
        }

        public RadiatorConnectionsRouteResults GetRoutingResults() => _mainViewModel?.Results;
    }
}
