using Microsoft.ML.Data;

namespace BelviLix.AutoDesign.ML.Core.Models
{
    /// <summary>
    /// Input image data for ML.NET pipeline
    /// </summary>
    internal class InputImageData
    {
        /// <summary>
        /// Size of the input
        /// </summary>
        private const int inputSize = 3 * 224 * 224;

        /// <summary>
        /// Input, length is equal to inside of map image for network
        /// </summary>
        [VectorType(inputSize)]
        public float[]? data { get; set; }
    }
}
