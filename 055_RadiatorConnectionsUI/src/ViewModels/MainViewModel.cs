/*
 * The viewer's main view model links the shared state to the route finder. The constructor loads
 * the parameters' options into the shared values and subscribes to the shared requests for
 * routing, revert, choosing a result and notifying. Route copies the shared values back into the
 * options, calls the finder and publishes what it found. ApplyRoutingResults takes results from
 * outside and also records them as the original results, which revert and the Original choice
 * return to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using RadiatorConnections.BL.Interfaces;
using RadiatorConnections.BL.Models.Parameters;
using RadiatorConnections.BL.Models.Results;
using RadiatorConnections.UI.Enums;
using RadiatorConnections.UI.Models;
using RadiatorConnections.UI.Models.EventArgs;

namespace RadiatorConnections.UI.ViewModels
{
    /// <summary>
    /// Main view model of the viewer: puts the parameters into the shared state, routes on
    /// request with the values set there, and keeps the original results for revert and close.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private readonly IRadiatorConnectionsRouteFinderService _routeFinderService;
        /// <summary>
        /// Null until ApplyRoutingResults is called, so a revert or the Original choice before that
        /// leaves Results null.
        /// </summary>
        private RadiatorConnectionsRouteResults _originalResults;

        public MainViewModel(SharedValuesViewModel shared, IRadiatorConnectionsRouteFinderService routeFinderService,
            RadiatorConnectionsRouteViewerParameters parameters, UIMode mode)
            : base(shared)
        {
            _routeFinderService = routeFinderService;
            Parameters = parameters;
            Mode = mode;
            Shared.MainViewModel = this;
            // Exactly one of the developer and user panels is visible, chosen by the mode.
            Shared.DeveloperControlsVisibility = mode == UIMode.DeveloperMode ? Visibility.Visible : Visibility.Collapsed;
            Shared.UserControlsVisibility = mode == UIMode.DeveloperMode ? Visibility.Collapsed : Visibility.Visible;
            Shared.OnRoutingRequested += (sender, args) => Route();
            Shared.OnRevertRequested += (sender, args) => ApplyRoutingResults(_originalResults);
            Shared.OnSelectResultAndCloseRequested += (sender, args) => SelectResultAndClose(args.ResultType);
            // The message box shows the level's name as its caption, e.g. "Warning".
            Shared.NotifyEvent += (sender, args) => MessageBox.Show(args.Message, args.Level.ToString());
            // Missing parameters or options leave the shared values as they were.
            LoadOptions(parameters?.Parameters?.Options);
            // The view holds KeyValuePair<string, int> items, which ReadOptions casts back to
            // build the dictionary.
            if (parameters?.RoomOrderWeights != null)
                Shared.RoomOrderWeights = new ListCollectionView(parameters.RoomOrderWeights.ToList());
        }

        public RadiatorConnectionsRouteViewerParameters Parameters { get; }
        public UIMode Mode { get; }
        public RadiatorConnectionsRouteResults Results { get; private set; }
        public bool HasUpdatedRoutingResult { get; private set; }

        /// <summary>
        /// Raised when a result is chosen and the viewer is to close.
        /// </summary>
        public event EventHandler CloseRequested;

        /// <summary>
        /// Results routed outside the viewer: they become the original results.
        /// </summary>
        public void ApplyRoutingResults(RadiatorConnectionsRouteResults results)
        {
            // The external results become both the revert target and the shown results.
            _originalResults = results;
            Results = results;
            ReworkParametersPresentation();
        }

        /// <summary>
        /// Routes the parameters with the options set in the viewer.
        /// </summary>
        public void Route()
        {
            var routeParameters = Parameters?.Parameters;
            // Without routing parameters the call only warns: IsFinding is never set and the
            // presentation is not refreshed.
            if (routeParameters == null)
            {
                Shared.Notify(NotifyLevel.Warning, "No parameters to route");
                return;
            }

            // The finder runs synchronously, and finally resets IsFinding even when it throws.
            Shared.IsFinding = true;
            try
            {
                // The viewer's settings are written into the parameters' own options object, so
                // the caller's options keep them after routing.
                ReadOptions(routeParameters.Options);
                // Only Results changes; _originalResults stays, so a later revert still returns to
                // it.
                Results = _routeFinderService.FindRoutes(routeParameters);
                Shared.Found = Results.ResultsFound;
                Shared.FoundText = Results.ResultsFound ? "Found" : "Not found";
                Shared.TotalTimeMs = Results.RoutingTimeMs;
            }
            catch (Exception e)
            {
                // FoundText and TotalTimeMs keep their values from the last successful routing.
                Results = null;
                Shared.Found = false;
                Shared.Notify(NotifyLevel.Error, e.Message);
            }
            finally
            {
                Shared.IsFinding = false;
            }
            // Runs after success and failure alike, so RouteFound turns false once Results is
            // cleared.
            ReworkParametersPresentation();
        }

        /// <summary>
        /// Refreshes what the views show of the results and settings.
        /// </summary>
        public void ReworkParametersPresentation()
        {
            // True only when Results, its ActiveResult and that result's RouteFound are all set.
            Shared.RouteFound = Results?.ActiveResult?.RouteFound == true;
            Shared.RefreshUI();
        }

        private void SelectResultAndClose(ResultType type)
        {
            // Only Original restores the original results; any other choice keeps the current
            // ones.
            if (type == ResultType.Original)
                Results = _originalResults;
            // Accept after a new routing gives true; Accept right after a revert, when Results is
            // the same object as _originalResults, gives false, as does Original.
            HasUpdatedRoutingResult = type == ResultType.Accept && !ReferenceEquals(Results, _originalResults);
            // MainWindow closes itself on this event.
            CloseRequested?.Invoke(this, System.EventArgs.Empty);
        }

        private void LoadOptions(RadiatorConnectionOptions options)
        {
            if (options == null)
                return;
            Shared.GridLength = options.GridLength;
            Shared.RougherGridLength = options.RougherGridLength;
            Shared.BendFactor = options.BendFactor;
            Shared.ObstacleCostFactor = options.ObstacleCostFactor;
            Shared.PreferWalls = options.PreferWalls;
            Shared.PreferWallsFactor = options.PreferWallsFactor;
            Shared.RadiatorBias = options.BiasedRouteFinding;
            Shared.AddGuideLinesUnderRadiators = options.AddGuideLinesUnderRadiators;
            Shared.IsSameSystemDirection = options.SameDirectionSystems;
            Shared.InvertOrder = options.InvertSystems;
            Shared.RouteConnectionPipes = options.RouteRadiatorConnections;
            // A null start point keeps whatever StartPoint3D held before.
            if (options.StartPoint != null)
                Shared.StartPoint3D = options.StartPoint;
        }

        private void ReadOptions(RadiatorConnectionOptions options)
        {
            options.GridLength = Shared.GridLength;
            options.RougherGridLength = Shared.RougherGridLength;
            options.BendFactor = Shared.BendFactor;
            options.ObstacleCostFactor = Shared.ObstacleCostFactor;
            options.PreferWalls = Shared.PreferWalls;
            options.PreferWallsFactor = Shared.PreferWallsFactor;
            options.BiasedRouteFinding = Shared.RadiatorBias;
            options.AddGuideLinesUnderRadiators = Shared.AddGuideLinesUnderRadiators;
            options.SameDirectionSystems = Shared.IsSameSystemDirection;
            options.InvertSystems = Shared.InvertOrder;
            options.RouteRadiatorConnections = Shared.RouteConnectionPipes;
            // Unlike LoadOptions, the start point is copied even when it is null.
            options.StartPoint = Shared.StartPoint3D;
            // The keys come from a dictionary, so ToDictionary meets no duplicates unless the
            // view's items were changed.
            if (Shared.RoomOrderWeights != null)
                options.RoomTypeOrderWeights = Shared.RoomOrderWeights.Cast<KeyValuePair<string, int>>().ToDictionary(w => w.Key, w => w.Value);
        }
    }
}
