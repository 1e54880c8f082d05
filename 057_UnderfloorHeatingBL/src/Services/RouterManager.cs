/*
 * Routes one parameter set with the injected branch-and-bound router, passing the parameters and
 * debug flag on unchanged. Route runs in the caller's thread; RouteAsync runs the same call on a
 * thread-pool task.
 */
using System.Threading.Tasks;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Services
{
    /// <summary>
    /// Routes one parameter set with the branch-and-bound router, in the caller's thread or on a task.
    /// </summary>
    public class RouterManager : IRouterManager, IRouterManagerAsync
    {
        /// <summary>
        /// Both calls share this router; the manager keeps no state of its own.
        /// </summary>
        private readonly IBranchAndBoundRouter _branchAndBoundRouter;

        public RouterManager(IBranchAndBoundRouter branchAndBoundRouter)
        {
            _branchAndBoundRouter = branchAndBoundRouter;
        }

        public BranchAndBoundRouterResult Route(BranchAndBoundRouteParameters parameters, bool flag_debug_show = false)
        {
            return _branchAndBoundRouter.Route(parameters, flag_debug_show);
        }

        public Task<BranchAndBoundRouterResult> RouteAsync(BranchAndBoundRouteParameters parameters, bool flag_debug_show = false)
        {
            // An exception from the router is stored in the returned task and surfaces when it is
            // awaited.
            return Task.Run(() => _branchAndBoundRouter.Route(parameters, flag_debug_show));
        }
    }
}
