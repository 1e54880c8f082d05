using System;
using System.Windows;
using UfhRoute2DViewer.Interfaces;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.BL.Services;
using UnderfloorHeating.Common.Models;

namespace UfhRoute2DViewer.Services
{
    /// <summary>
    /// Owns a single viewer window and raises ViewerLoaded and ViewerClosed from that window's own
    /// events.
    /// </summary>
    public class UfhDemoViewerManager : IUfhDemoViewerManager
    {
        private readonly IViewerParameterReader _viewerParameterReader;
        private readonly IBranchAndBoundRouter _router;
        private readonly IBranchAndBoundParameterConverter _converter;

        public MainWindow MainWindow { get; private set; }

        public event EventHandler ViewerClosed;
        public event EventHandler ViewerLoaded;

        public UfhDemoViewerManager(IViewerParameterReader viewerParameterReader,
            IBranchAndBoundRouter router, IBranchAndBoundParameterConverter converter)
        {
            _viewerParameterReader = viewerParameterReader;
            _router = router;
            _converter = converter;
        }

        public void ShowViewer(string parameterFileName = null)
        {
            // Without a file name, or when the reader is absent or returns null, this overload
            // throws ArgumentException.
            var par = parameterFileName != null ? _viewerParameterReader?.ReadParametersFromFile(parameterFileName) : null;
            if (par == null)
            {
                throw new ArgumentException();
            }
            var routerParams = _converter.GetAllRoutingVariables(par, null, null);
            ShowViewer(routerParams, parameterFileName);
        }

        /// <summary>
        /// The window is created once and reused while it is open, so the parameters and file name
        /// passed on later calls are ignored until it is closed; after that a new window is made.
        /// </summary>
        public void ShowViewer(BranchAndBoundRouteParameters parameters, string parameterFileName = null)
        {
            if (this.MainWindow == null)
            {
                this.MainWindow = new MainWindow(parameters, parameterFileName);
                this.MainWindow.Loaded += (sender, args) =>
                {
                    ViewerLoaded?.Invoke(this, EventArgs.Empty);
                };
                this.MainWindow.Closed += (sender, args) =>
                {
                    this.MainWindow = null;
                    ViewerClosed?.Invoke(this, EventArgs.Empty);
                };

            }

            this.MainWindow.Show();
        }

        public void ApplyRoutingParameterAndResults(BranchAndBoundRouteParameters ufhParam, BranchAndBoundRouterResult ufhResult)
        {
            // Marshals onto the UI thread because the window's properties may only be set there;
            // with no running Application nothing happens.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                // Both arguments must be non-null, otherwise the window keeps its current
                // parameters; with the window closed there is none to update.
                if (ufhParam != null && ufhResult != null && this.MainWindow != null)
                {
                    this.MainWindow.Parameters = ufhParam;
                    this.MainWindow.Result = new UnderfloorHeatingRouterResult();
                }
            });
        }
    }
}
