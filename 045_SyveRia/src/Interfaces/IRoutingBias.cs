using System.Collections.Generic;

using MathNet.Spatial.Euclidean;

using SyveRia.Models.Geometry;
using SyveRia.Enums;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// A device or point that pulls routes toward it in given directions.
    /// </summary>
    public interface IRoutingBias
    {
        /// <summary>
        /// Which end or device this bias stands for.
        /// </summary>
        RoutingTargetType Type { get; }
        /// <summary>
        ///      Factor how much this equipment needs pipe to lead into it.
        ///      Example value: 1.5 how much pipe matters in compare to other equipment.
        /// </summary>
        float Factor { get; }
        /// <summary>
        ///      Exact factor (which all bias objects will have when joined) for inline locations (gridGap)
        ///      from which the device system bias will be calculated.
        /// 
        ///      Bias property is meant to have exact factor value, when one moves directly inlined with
        ///      the bias (directions calculated according to routing). So for an example, if something passes
        ///      by bias diagonally, it will have bias factor.
        /// </summary>
        float InlineFactor { get; }
        /// <summary>
        ///      The point where the route-determining aspects (bias) of the device are "located".
        ///      Example: Towards the direction of a device, pipe will tend to bias to that direction.
        ///      Bias point contains direction given to it. Bias processor knows
        ///      which directions are desired from which the device will affect the route.
        /// </summary>
        ProxyPoint LocationPoint { get; }
        /// <summary>
        ///      Bias directions.
        /// </summary>
        List<Vector3D> Directions { get; }
    }
}
