/*
 * Hooks a one-shot handler onto a legacy routing service so that, when routing completes for
 * radiator-connection parameters, the radiator-connections viewer is shown in a modal window with
 * the results, and results changed there are written back into the event arguments. The untyped
 * Initialize overload first runs ViewerModule.Initialize before subscribing.
 * ViewerParameterProvider turns the legacy parameters and metadata into the viewer's parameter
 * object. A static ShowViewer opens the viewer in ModifyRoutes mode for a caller-supplied
 * provider.
 */
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Viewer.Extensions;
using SyveRia.Adapter.Interfaces;
using SyveRia.Adapter.Models.Args;
using SyveRia.Adapter.Services;
using SyveRia.Extensions;
using RadiatorConnections.BL.Models.Parameters;
using RadiatorConnections.BL.Models.Results;
using RadiatorConnections.UI.Enums;
using RadiatorConnections.UI.Installers;
using RadiatorConnections.UI.Interfaces;
using RadiatorConnections.UI.Models;
using RadiatorConnections.UI.Services;
using System;
using UfhRoute2DViewer.Interfaces;
using UfhRoute2DViewer.Services;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Models;

namespace SyveRia.Viewer
{
    public class ViewerInvoker
    {

        /// <summary>
        /// Forwards to the typed overload; an argument that is not a SyveRiaLegacyService arrives
        /// there as null and nothing is subscribed.
        /// </summary>
        public void Initialize(IAutoDesignService legacyService)
        {
            // The viewer resolves its manager from the container this fills; later calls keep it.
            ViewerModule.Initialize();
            Initialize(legacyService as SyveRiaLegacyService);
        }
        /// <summary>
        /// Does nothing for a null service; otherwise the handler removes itself in its finally
        /// block on its first invocation, so each call handles exactly one routing-completed event,
        /// even when showing the viewer throws.
        /// </summary>
        public void Initialize(SyveRiaLegacyService legacyService)
        {
            if (legacyService == null)
                return;

            // Declared as null first so the lambda can refer to its own delegate when
            // unsubscribing.
            OnRoutingCompletedHandler handler = null;
            handler = (sender, args) =>
            {
                try
                {
                    // Returning here still runs the finally, so the handler is removed.
                    if (args.Parameter == null)
                        return;
                    // Only radiator-connection parameters open a viewer; branch-and-bound and any
                    // other parameter types end the handler without one.
                    if (args.Parameter is RadiatorConnectionsRouteParameters)
                        ShowRadiatorConnectionsViewer(args);
                    else if (args.Parameter is BranchAndBoundRouteParameters)
                        return;
                }
                finally
                {
                    legacyService.OnRoutingCompleted -= handler;
                }
            };
            legacyService.OnRoutingCompleted += handler;
        }

        private void ShowRadiatorConnectionsViewer(OnRoutingCompletedArgs args)
        {
            var vpp = new ViewerParameterProvider(args.Parameter as RadiatorConnectionsRouteParameters, args.Meta);
            var radiatorConnectionsManager = RadiatorConnections.UI.Installers.Module.Container.Resolve<IViewerManager>() as ViewerManager;

            // Results are applied only once the viewer reports it has loaded.
            EventHandler eventHandler = (o, eventArgs) =>
            {
                radiatorConnectionsManager.ApplyRoutingResults(args.Result as RadiatorConnectionsRouteResults);
            };

            radiatorConnectionsManager.ViewerLoaded += eventHandler;

            // Without CommonArgsMeta the viewer opens in DisplayResults with no title.
            UIMode showAsWindowInMode = UIMode.DisplayResults;
            string title = null;
            if (args.Meta is CommonArgsMeta m)
            {
                showAsWindowInMode = m.ViewerMode.ToUIMode();
                title = m.ViewerTitle;
            }
            
            var modalWindow = true;
            // The results are read below once this call returns, with the modal flag set to true.
            radiatorConnectionsManager.ShowViewer(vpp, showAsWindowInMode, title, modalWindow);

            // Detached so a later load of this manager instance does not reapply these results.
            radiatorConnectionsManager.ViewerLoaded -= eventHandler;
            // Results are copied back only for modes other than DisplayResults and only when the
            // manager reports a change; ResultUpdated is set alongside the replaced result.
            if (showAsWindowInMode != UIMode.DisplayResults && radiatorConnectionsManager.HasUpdatedRoutingResult)
            {
                args.Result = radiatorConnectionsManager.GetRoutingResults();
                args.ResultUpdated = true;
            }
        }

        private void ShowUnderfloorHeatingViewer(OnRoutingCompletedArgs args)
        {
            // Resolves from DIContainer rather than the radiator-connections container, and passes
            // branch-and-bound parameters and results once the viewer has loaded.
            var ufhDemoViewerManager = DIContainer.Instance.Resolve<IUfhDemoViewerManager>() as UfhDemoViewerManager;

            ufhDemoViewerManager.ViewerLoaded += (o, eventArgs) =>
            {
                ufhDemoViewerManager.ApplyRoutingParameterAndResults(args.Parameter as BranchAndBoundRouteParameters, args.Result as BranchAndBoundRouterResult);
            };

            ufhDemoViewerManager.ShowViewer(args.Parameter as BranchAndBoundRouteParameters, null);
        }

        /// <summary>
        /// Opens the viewer in ModifyRoutes with no title and false for the last flag; returns null
        /// if the returned manager is not a ViewerManager.
        /// </summary>
        public static ViewerManager ShowViewer(IViewerParameterProvider vpp)
        {
            return RadiatorConnections.UI.Installers.Module.ShowParametersInViewer(vpp, UIMode.ModifyRoutes, null, false) as ViewerManager;
        }
    }

    /// <summary>
    /// Holds the legacy parameters and metadata untyped and converts them only when GetParameters
    /// is called.
    /// </summary>
    internal class ViewerParameterProvider : IViewerParameterProvider
    {
        private object legacyParams;
        private object meta;

        public ViewerParameterProvider(object legacyParams, object meta)
        {
            this.legacyParams = legacyParams;
            this.meta = meta;
        }

        /// <summary>
        /// Returns null unless the legacy parameters are RadiatorConnectionsRouteParameters, a
        /// check that also rules out null.
        /// </summary>
        public object GetParameters()
        {
            RadiatorConnectionsRouteViewerParameters parameters = null;
            if (legacyParams != null && legacyParams is RadiatorConnectionsRouteParameters
                && legacyParams is RadiatorConnectionsRouteParameters p)
            {
                // Same fallback as the invoker: DisplayResults and no title when the metadata is
                // not CommonArgsMeta.
                UIMode viewerMode = UIMode.DisplayResults;
                string viewerTitle = null;
                if (meta is CommonArgsMeta m)
                {
                    viewerMode = m.ViewerMode.ToUIMode();
                    viewerTitle = m.ViewerTitle;
                }
                
                // Parameters receive p.DeepClone(), while RoomOrderWeights is read from p itself,
                // not from the clone.
                parameters = new RadiatorConnectionsRouteViewerParameters
                {
                    ViewerMode = viewerMode,
                    ViewerTitle = viewerTitle,
                    Parameters = p.DeepClone(),
                    RoomOrderWeights = p.Options.RoomTypeOrderWeights
                };
            }

            return parameters;
        }
    }
}
