using Microsoft.ML.Data;

namespace BelviLix.AutoDesign.ML.Core.Models
{
    /// <summary>
    /// Input feature data for radiator connection
    /// </summary>
    internal class RCInputFeatureData
    {
        /// <summary>
        /// Input
        /// </summary>
        [VectorType(4100)]
        public float[]? input { get; set; }
    }
}
