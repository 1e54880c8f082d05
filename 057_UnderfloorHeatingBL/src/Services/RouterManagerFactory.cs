using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Services
{
    /// <summary>
    /// Hands out router managers over the branch-and-bound router; the router itself reads the
    /// router setting from the parameters it is given.
    /// </summary>
    public class RouterManagerFactory : IRouterManagerFactory
    {
        private readonly IBranchAndBoundRouter _branchAndBoundRouter;

        public RouterManagerFactory(IBranchAndBoundRouter branchAndBoundRouter)
        {
            _branchAndBoundRouter = branchAndBoundRouter;
        }

        public IRouterManagerAsync CreateRouterManagerAsync(RouterSetting routerSetting)
        {
            return new RouterManager(_branchAndBoundRouter);
        }

        public IRouterManager CreateRouterManager(RouterSetting routerSetting)
        {
            return new RouterManager(_branchAndBoundRouter);
        }
    }
}
