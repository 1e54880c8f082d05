/*
 * Asynchronous counterpart of the router manager; it returns the router result as a task.
 */
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Models;
using System.Threading.Tasks;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IRouterManagerAsync
    {
        Task<BranchAndBoundRouterResult> RouteAsync(BranchAndBoundRouteParameters parameters, bool flag_debug_show = false);
    }
}
