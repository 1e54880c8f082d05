/*
 * Carries the inputs of one combination routing job: scoring weights, pipe spacing, start point,
 * room, obstacles and external walls in serializable form, together with the job's identity,
 * status and error text.
 */
using SyveRia.Models;
using SyveRia.Models.Geometry;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace UnderfloorHeating.Common.Models
{
    public class CombinationRouterParameters
    {
        public UnderfloorHeatingResultScoring ResultScoring { get; set; }
        /// <summary>
        /// Defaults to 100 when no value is assigned.
        /// </summary>
        public int PipeDistance { get; set; } = 100;
        public Point2<double> StartPoint { get; set; }
        /// <summary>
        /// A null value here, and in the other nullable settings, means the setting was not
        /// supplied.
        /// </summary>
        public int? MaxCombinations { get; set; }
        public AutoRouterRoom Room { get; set; }
        public string FloorPlanName { get; set; }
        public string RoomType { get; set; }
        public List<SerializableObstacle> Obstacles { get; set; }

        public string ProjectId { get; set; }

        public Guid Id { get; set; }

        public ModelStatus Status { get; set; }

        public bool? UseDecimals { get; set; }

        public int? MaxUncoveredAreaPercentage { get; set; }

        public List<SerializableExternalWall> ExternalWalls { get; set; }

        public string ErrorDescription { get; set; }

    }


}
