using Microsoft.ML.Data;

namespace BelviLix.AutoDesign.ML.Core.Models
{
    /// <summary>
    /// Output for features
    /// </summary>
    internal class FeatureOutput
    {
        /// <summary>
        /// Features extracted from image by last flatten layer
        /// </summary>
        [VectorType(4096)]
        public float[]? flatten_70 { get; set; }
    }
}
