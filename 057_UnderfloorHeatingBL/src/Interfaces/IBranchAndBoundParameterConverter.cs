/*
 * Converts environment parameters into branch-and-bound route parameters and back again; the
 * routing and user parameters are optional and default to null.
 */
using SyveRia.Models;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IBranchAndBoundParameterConverter
    {
        BranchAndBoundRouteParameters GetAllRoutingVariables(
            Ufh2DEnvParameters env_arameters,
            RoutingParameters alg_parameters = null,
            UserParameters user_parameters = null);

        Ufh2DEnvParameters GetEnvironmentParameters(BranchAndBoundRouteParameters parameters);
    }
}
