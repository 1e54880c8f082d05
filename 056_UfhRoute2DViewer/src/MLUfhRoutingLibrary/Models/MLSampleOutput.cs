/*
 * Holds a sampled set of routing parameters and a 2D start point, read from JSON under matching
 * property names.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Models;
using Newtonsoft.Json;

namespace MLUfhRoutingLibrary.Models
{
    public class MLSampleOutput
    {
        [JsonProperty("SampledParams")]
        public RoutingParameters SampledParams { get; set; }
        [JsonProperty("SampledStartPoint")]
        public Point2D SampledStartPoint { get; set; }
    }
}
