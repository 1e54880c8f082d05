/*
 * Synchronous entry point that routes with branch-and-bound parameters, with debug display off by
 * default.
 */
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IRouterManager
    {
        BranchAndBoundRouterResult Route(BranchAndBoundRouteParameters parameters, bool flag_debug_show = false);
    }
}
