/*
 * Receives one scored row from the underfloor heating ONNX pipeline, with one property per model
 * output; ML.NET matches each property to the output column of the same name and declared length.
 */
using Microsoft.ML.Data;

namespace BelviLix.AutoDesign.ML.Core.Models
{
    internal class UFHPrediction
    {
        /// <summary>
        /// Declared lengths run 3, then 4 for outputs one to five, 5 for six to eight, then 2 and
        /// 8; each must equal the model's output size.
        /// </summary>
        [VectorType(3)]
        public float[]? output0 { get; set; }

        [VectorType(4)]
        public float[]? output1 { get; set; }

        [VectorType(4)]
        public float[]? output2 { get; set; }

        [VectorType(4)]
        public float[]? output3 { get; set; }

        [VectorType(4)]
        public float[]? output4 { get; set; }

        [VectorType(4)]
        public float[]? output5 { get; set; }

        [VectorType(5)]
        public float[]? output6 { get; set; }

        [VectorType(5)]
        public float[]? output7 { get; set; }

        [VectorType(5)]
        public float[]? output8 { get; set; }

        [VectorType(2)]
        public float[]? output9 { get; set; }

        [VectorType(8)]
        public float[]? output10 { get; set; }
    }
}
