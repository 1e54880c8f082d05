/*
 * Turns combination router parameters into branch-and-bound route parameters.
 */
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface ICombinationRoutingParamsConverter
    {
        BranchAndBoundRouteParameters ConvertRoutingParameters(CombinationRouterParameters parameters);
    }
}
