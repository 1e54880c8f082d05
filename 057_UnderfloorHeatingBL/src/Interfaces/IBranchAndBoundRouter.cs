/*
 * Runs branch-and-bound routing for the given parameters, with debug display off by default.
 */
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IBranchAndBoundRouter
    {
        BranchAndBoundRouterResult Route(BranchAndBoundRouteParameters parameters, bool flag_debug_show = false);
    }
}
