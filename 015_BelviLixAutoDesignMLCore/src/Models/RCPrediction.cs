using Microsoft.ML.Data;

namespace BelviLix.AutoDesign.ML.Core.Models
{
    /// <summary>
    /// Radiator connection model prediction
    /// </summary>
    internal class RCPrediction
    {
        /// <summary>
        /// Output
        /// </summary>
        [VectorType(10)]
        public float[]? output0 { get; set; }

        /// <summary>
        /// Output
        /// </summary>
        [VectorType(10)]
        public float[]? output1 { get; set; }

        /// <summary>
        /// Output
        /// </summary>
        [VectorType(10)]
        public float[]? output2 { get; set; }

        /// <summary>
        /// Output
        /// </summary>
        [VectorType(10)]
        public float[]? output3 { get; set; }

        /// <summary>
        /// Output 
        /// </summary>
        [VectorType(10)]
        public float[]? output4 { get; set; }

        /// <summary>
        /// Output
        /// </summary>
        [VectorType(10)]
        public float[]? output5 { get; set; }

        /// <summary>
        /// Output
        /// </summary>
        [VectorType(10)]
        public float[]? output6 { get; set; }

        /// <summary>
        /// Output
        /// </summary>
        [VectorType(10)]
        public float[]? output7 { get; set; }

        /// <summary>
        /// Output
        /// </summary>
        [VectorType(10)]
        public float[]? output8 { get; set; }

        /// <summary>
        /// Output
        /// </summary>
        [VectorType(10)]
        public float[]? output9 { get; set; }

        /// <summary>
        /// Output
        /// </summary>
        [VectorType(10)]
        public float[]? output10 { get; set; }

        /// <summary>
        /// Output
        /// </summary>
        [VectorType(10)]
        public float[]? output11 { get; set; }

        /// <summary>
        /// Output
        /// </summary>
        [VectorType(2)]
        public float[]? output12 { get; set; }
    }
}
