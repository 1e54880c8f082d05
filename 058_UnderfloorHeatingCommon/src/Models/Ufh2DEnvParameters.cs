using MathNet.Spatial.Euclidean;
using SyveRia.Models;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace UnderfloorHeating.Common.Models
{
    public class Ufh2DEnvParameters
    {
        [JsonProperty("Obstacles")]
        public List<Obstacle> Obstacles { get; set; }

        [JsonProperty("ActiveRoom")]
        public AutoRouterRoom ActiveRoom { get; set; }

        /// <summary>
        /// Point to start the algorithm. It is helpful to set this point somewhere there is not flow pipe.
        /// </summary>
        [JsonProperty("RouteStartPoint")]
        public Point2D RouteStartPoint { get; set; }

        [JsonProperty("RouteEnteringPoint")]
        public Point2D RouteEnteringPoint { get; set; }

        /// <summary>
        /// All walls in the room or even outside.
        /// </summary>
        [JsonProperty("ExternalWalls")]
        public List<ExternalWall> ExternalWalls { get; set; }

        [JsonProperty("ModelPaths")]
        public List<string> ModelPaths { get; set; }
    }
}
