using Microsoft.ML.Data;

namespace BelviLix.AutoDesign.ML.Core.Models
{
    /// <summary>
    /// Input feature data for ML.NET pipeline
    /// </summary>
    internal class UFHInputFeatureData
    {
        /// <summary>
        /// Input features
        /// </summary>
        [VectorType(156)]
        public float[]? input { get; set; }
    }
}
