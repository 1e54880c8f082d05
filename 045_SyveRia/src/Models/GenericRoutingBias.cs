/*
 * Immutable holder for one routing bias (target type, location, weight and optional preferred
 * directions), which the cell route finder reads to pull searched paths toward the location.
 */
using System.Collections.Generic;
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Interfaces;
using SyveRia.Models.Geometry;

namespace SyveRia.Models
{
    public class GenericRoutingBias : IRoutingBias
    {
        /// <summary>
        /// Leaves Directions null, which the bias scoring in the cell route finder treats like an
        /// empty list, as having no preferred direction.
        /// </summary>
        public GenericRoutingBias(RoutingTargetType type, ProxyPoint locationPoint, float factor)
        {
            Type = type;
            LocationPoint = locationPoint;
            Factor = factor;
        }
        public GenericRoutingBias(RoutingTargetType type, ProxyPoint locationPoint, List<Vector3D> directions, float factor)
        {
            Type = type;
            LocationPoint = locationPoint;
            Directions = directions;
            Factor = factor;
        }
        public RoutingTargetType Type { get; }
        public float Factor { get; }
        public ProxyPoint LocationPoint { get; }
        public List<Vector3D> Directions { get; }
        public float InlineFactor { get; } = 0.5f;
    }
}
