/*
 * Describes one routing outcome for a room: its grid points, start point, score, shape text, pipe
 * spacing, identifiers and an optional serializable price result. Route and RouteAsText are kept
 * in step by the Route setter.
 */
using SyveRia.Models;
using SyveRia.Models.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnderfloorHeating.Common.Models
{
    public class CombinationRoutingResult
    {
        private List<Point2<int>> _route;

        public string RoomShapeForRecognition { get; set; }
        public RoutingParameters RoutingParameters { get; set; }
        public List<Point2<int>> RoomPoints { get; set; }
        public int StartPointIndex { get; set; }
        public int ExternalWallIndex { get; set; }
        public Point2<int> StartPoint { get; set; }
        public string RoomName { get; set; }
        public double RouteScore { get; set; }
        public string RoomShape { get; set; }
        public double? UserRating { get; set; }
        public int PipeDistance { get; set; } = 100;

        public bool RouteFound { get; set; }

        public List<Point2<int>> Route
        {
            get => _route;
            // Assigning Route rebuilds RouteAsText as space-separated "x,y" pairs. For example,
            // points (0,0) and (100,0) give "0,0 100,0", and null gives an empty string. Changing
            // the list in place does not refresh the text.
            set
            {
                _route = value;
                RouteAsText = string.Join(" ", value?.Select(p => $"{p.X},{p.Y}") ?? new List<string>());
            }
        }

        public string RouteAsText
        {
            get;
            // Only the Route setter writes this value.
            private set;
        }

        public SerializableBranchAndBoundRoutePriceResult SerializableBranchAndBoundRoutePriceResult { get; set; }

        public Guid Id { get; set; }

        public string ProjectId { get; set; }

        public bool IsRowInstallation { get; set; }

        public Guid InputId { get; set; }

        public int ObstacleCount { get; set; }


        public string PreviewUri { get; set; }
    }
}
