using SyveRia.Enums;

namespace UnderfloorHeating.Preview.Models
{
    /// <summary>
    /// Routing methods the preview tells apart, as values of BranchAndBoundRouteParameters.RoutingMethod.
    /// </summary>
    public static class RoutingMethod
    {
        /// <summary>
        /// The free branch-and-bound search follows no pattern; its loop is drawn as one pipe.
        /// </summary>
        public const RoutingPattern BranchAndBound = RoutingPattern.None;
    }
}
