using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;

namespace BelviLix.AutoDesign.Models.Data.Result
{
    /// <summary>
    /// Written under the contract name SolutionMetaData rather than the class name, so readers must
    /// use that name.
    /// </summary>
    [DataContract(Name = "SolutionMetaData", Namespace = "", IsReference = false)]
    public class RoutingSolutionMetaData : IRoutingSolutionMetaData
    {
        /// <summary>
        /// Score for this solution, range [0.0 - 1.0].
        /// </summary>
        [DataMember(EmitDefaultValue = true, IsRequired = true, Name = "Score")]
        public float Score { get; set; }

        /// <summary>
        /// Coverage for routing of these objects, within range [0.0 - 1.0].
        /// </summary>
        [DataMember(EmitDefaultValue = true, IsRequired = true, Name = "Coverage")]
        public float Coverage { get; set; }

        /// <summary>
        /// The length of a given route that is preferred to be kept under. If a route has a length longer than this,
        /// use of a bend to influence the direction for the remainder of the route is preferred to avoid the absolute
        /// maximum route length if possible.
        /// </summary>
        [DataMember(EmitDefaultValue = true, IsRequired = true, Name = "PreferredMaxRouteLength")]
        public double PreferredMaxRouteLength { get; set; }

        /// <summary>
        /// Boolean indicator for whether or not machine learning is used to generate these results.
        /// </summary>
        [DataMember(EmitDefaultValue = true, IsRequired = false, Name = "MLEnabled")]
        public bool MLEnabled { get; set; }

        /// <summary>
        /// Confidence level of machine learning results, where coverage corresponds to an ML confidence level of 0,
        /// and -1 indicates the ML is not relevant for this case and the spacing defaults are used instead. Not used if
        /// MLEnabled is false.
        /// </summary>
        [DataMember(EmitDefaultValue = true, IsRequired = false, Name = "MLConfidenceLevel")]
        public float MLConfidenceLevel { get; set; }
    }
}
