/*
 * Turns UfhRoutingParameters into branch-and-bound route parameters.
 */
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IRoutingParamsConverter
    {
        BranchAndBoundRouteParameters ConvertRoutingParameters(UfhRoutingParameters parameters);
    }
}
