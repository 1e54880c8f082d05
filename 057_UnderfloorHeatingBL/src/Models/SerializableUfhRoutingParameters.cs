/*
 * Flat form of UfhRoutingParameters, with polygons as plain point lists and walls as
 * SerializableExternalWall. UfhRoutingParameters.ToSerializableParameters writes it and
 * FromSerializableParameters reads it back, so a new field must be handled in both methods.
 */
using System.Collections.Generic;
using SyveRia.Enums;
using SyveRia.Models;
using MathNet.Spatial.Euclidean;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Models
{
    /// <summary>
    /// Routing parameters that can be sent over the network
    /// </summary>
    public class SerializableUfhRoutingParameters
    {
        public RoutingPattern RoutingMethod { get; set; }

        public List<Point2D> CircuitArea { get; set; }

        /// <summary>
        /// Holds one vertex list per obstacle. Reading back drops any list with fewer than three
        /// points.
        /// </summary>
        public List<List<Point2D>> Obstacles { get; set; }

        public Point2D StartPoint { get; set; }

        public Point2D RoomEnterPoint { get; set; }

        public double PipeDistance { get; set; }

        public double DistanceFromWall { get; set; }

        public bool UseDenserPiping { get; set; }

        public double DenserPipingAreaDepth { get; set; }

        public List<SerializableExternalWall> ExternalWalls { get; set; }

        public List<RoutingParameters> RoutingParameters { get; set; }
    }
}
