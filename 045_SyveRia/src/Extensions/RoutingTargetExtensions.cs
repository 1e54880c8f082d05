using SyveRia.Interfaces;
using SyveRia.Models;

namespace SyveRia.Extensions
{
    public static class RoutingTargetExtensions
    {
        /// <summary>A bias that draws a route towards the target's location with the given factor.</summary>
        public static IRoutingBias ToRoutingBias(this IRoutingTarget target, float factor = 1f) =>
            new GenericRoutingBias(target.Type, target.LocationPoint, factor);
    }
}
