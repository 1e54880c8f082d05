using System;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Enums;
using SyveRia.Models;
using MathNet.Numerics;
using UnderfloorHeating.BL.Enums;
using ClipperLib;
using MathNet.Spatial.Euclidean;
using MoreLinq;

namespace UnderfloorHeating.BL.Models
{
    public class UnderfloorHeatingParameters
    {
        /// <summary>
        /// Internal setting to calculate inner area of the room - accordingly to some space from walls, e.g. for where you don't want to install heating
        /// In general, the Offset -> offsets the boundaries of the InnerArea from the boundaries of the complete Area of each room
        /// An offset of 0 clears the InnerArea
        /// </summary>
        /// <param name="offset"></param>
        public void UpdateRoomInnerAreas(double offset)
        {
            // Works in integer coordinates: room vertices are rounded before Clipper offsets them
            // inward by the offset. Only the first resulting polygon is kept, and First throws if
            // the offset swallows the whole room.
            Space?.Rooms?.ForEach(room =>
            {
                if (offset.AlmostEqual(0))
                {
                    room.InnerArea = null;
                    return;
                }

                var innerArea = Clipper.OffsetPolygons(new List<List<IntPoint>>()
                {
                    room.Area.Vertices.Select(pt => new IntPoint((int)Math.Round(pt.X), (int)Math.Round(pt.Y))).ToList()
                }, -offset).First();
                room.InnerArea = new Polygon2D(innerArea.Select(pt => new Point2D(pt.X, pt.Y)));
            });
        }

        public RoutingPattern RoutingMethod { get; set; }

        /// <summary>
        /// The algorithm to apply
        /// </summary>
        public RoutingAlgorithm RoutingAlgorithm { get; set; }

        /// <summary>
        /// Contains rooms and ohter obstacles to loop around
        /// </summary>
        public AutoRouterSpace Space { get; set; }

        public Manifold ManifoldInfo { get; set; }

        /// <summary>
        /// If follow points in space on the way back are closer to the pipe than this distance, stay on the pipe
        /// </summary>
        public double IgnoreDistanceForReturnRouteFollow { get; set; }

        public bool HasRooms => Space?.Rooms?.Any() ?? false;

        /// <summary>
        /// For visualization purpose, settings how obstacle types should be shown. If null, 'Color' is used.
        /// </summary>
        public Dictionary<string, ObstacleColorDefinition> ObstacleColors { get; set; }

        /// <summary>
        /// Name of the route start room, one space can have multiple rooms
        /// </summary>
        public string ActiveRoomName { get; set; }

        /// <summary>
        /// Return the room by name
        /// </summary>
        /// <returns></returns>
        public AutoRouterRoom ActiveRoom => Space?.Rooms?.FirstOrDefault(r => r.Name == ActiveRoomName);

        /// <summary>
        /// Calculate the height at which the follower should try to place the pipes. Restricted to the height of the obstacle.
        /// </summary>
        public double PreferredHeightFactor { get; set; }

        /// <summary>
        /// Dont want to go through certain rooms?
        /// </summary>
        public Dictionary<string, double> RoomCosts
        {
            // A type shared by several rooms reports the cost of the first room of that type.
            // Setting the costs updates only rooms whose type is a key. Space and Space.Rooms must
            // be non-null in both directions.
            get => Space.Rooms.Select(r => r.Type)
                .Distinct()
                .ToDictionary(t => t, t => Space.Rooms.First(r => r.Type == t).Cost);
            set => Space.Rooms.ForEach(room =>
            {
                if (value?.ContainsKey(room.Type) ?? false)
                {
                    room.Cost = value[room.Type];
                }
            });
        }

        public void SetObstacleCosts(Dictionary<string, double> obstacleCosts)
        {
            // Matches each key against the obstacle type's ToString() value. Keys with no matching
            // obstacles change nothing.
            obstacleCosts?.Keys.ForEach(type => { SetObstacleCost(type, obstacleCosts[type]); });
        }

        /// <summary>
        /// In case models need to be shown, all these models are loaded
        /// </summary>
        public List<string> ModelPaths { get; set; }

        /// <summary>
        /// How much preference for own sub pattern against closer to each other
        /// </summary>
        public double FollowUpFactorPercentage { get; set; } = 4;

        /// <summary>
        /// How far can sides deviate from each other
        /// </summary>
        public double FollowSidesFactorPercentage { get; set; } = 2;

        /// <summary>
        /// Distance from wall, expressed in multiples of required turning circle radius
        /// </summary>
        public double PipeDistanceFromWall { get; set; } = 50;

        /// <summary>
        /// Distance when no internal loop is needed
        /// </summary>
        public double DistanceBetweenPipesMain { get; set; } = 100;

        /// <summary>
        /// Distance when internal loop is needed
        /// </summary>
        public double DistanceBetweenPipesNearExternalWalls { get; set; } = 100;

        /// <summary>
        /// Depth of the wall area
        /// </summary>
        public double WallAreaDepth { get; set; } = 200;

        /// <summary>
        /// Percentage of area closest to walls that needs to be achieved by each route
        /// </summary>
        public double MinPercentageNearWall { get; set; } = 70;

        /// <summary>
        /// Height of underfloor heating pipe
        /// </summary>
        public double UfhPipeHeight { get; set; } = 75;

        /// <summary>
        /// Size of feeding pipe
        /// </summary>
        public double FeedingPipeSize { get; set; } = 30;

        /// <summary>
        /// Size of underfloor heating pipe
        /// </summary>
        public double UfhPipeSize { get; set; } = 17;

        /// <summary>
        /// Max wall thickness, to ensure that each return is routed in between supply pipe and external wall.
        /// </summary>
        public double MaxWallThickness { get; set; } = 400;

        public ObstacleCheckerType ObstacleCheckerType { get; set; } = ObstacleCheckerType.StraightLinePathChecker;

        /// <summary>
        /// Bend factor: sharper bends are more difficult
        /// </summary>
        public double BendFactor { get; set; } = 1.5;

        public double BendFactorInRoom { get; set; } = 50;

        public bool IsValid
        {
            get
            {
                // Valid only when the active room name resolves to a room and the space itself
                // reports valid.
                if (string.IsNullOrWhiteSpace(ActiveRoomName) || ActiveRoom == null)
                {
                    return false;
                }

                return Space?.IsValid ?? false;
            }
        }

        public void SetObstacleCost(string type, double cost)
        {
            Space?.Obstacles?.Where(o => o.Type.ToString() == type)
                .ForEach(o => { o.DifficultyLevel = cost; });
        }

        public List<SizingCriteria> SizingCriteria { get; set; } = DefaultDemoParameters.DefaultSizingCriterias;

        public ObstacleVisualization ObstacleVisualization { get; set; } = ObstacleVisualization.All;
    }
}
