using System;
using System.Collections.Generic;
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;

namespace SyveRia.Models
{
    /// <summary>
    /// Options of one routing run of the cell router: pipe and clearance sizes, cost factors,
    /// wall and height preferences, reference paths to follow and the search limits.
    /// </summary>
    public class McRoutingOptions
    {
        /// <summary>
        /// Tells if a point lies near a wall the route may follow.
        /// </summary>
        public delegate bool NearWallChecker(Point2D point);

        public RoutingType Type { get; set; } = RoutingType.DivideToCells;
        public double PipeSize { get; set; }
        public double ObstacleOffset { get; set; }
        public double RoutingMargin { get; set; }
        public double ObstacleCostFactor { get; set; } = 1;
        public double Angle90Cost { get; set; } = 1;
        public AllowedAngles Angles { get; set; } = AllowedAngles.HVOnly;
        public bool Use2D { get; set; }
        public bool SimplifyRoute { get; set; }
        public RouteType RouteType { get; set; }
        public ObstacleCheckerType ObstacleCheckType { get; set; }
        public AutoRouterRoom CurrentRoom { get; set; }
        public double? MaxTimeSeconds { get; set; }

        public bool UseStartingDirection { get; set; }
        public Vector3D StartingDirection { get; set; }
        public double StartingOffset { get; set; }
        public Vector3D StartingNormal { get; set; }
        public bool EnableRoutingBiases { get; set; }

        public bool PreferWalls { get; set; }
        public double PreferWallsFactor { get; set; } = 1;
        public double WallAreaDepth { get; set; }
        public double MinPercentageNearWall { get; set; }
        public NearWallChecker WallChecker { get; set; }
        public Dictionary<int, double> HeightFactors { get; set; }
        public List<IRoutingBias> RoutingBiases { get; set; }

        public List<ReferencePathPart> PathsToFollow { get; set; }
        public FollowPathPosition FollowPathPosition { get; set; }
        public double? DistanceToFollowedPath { get; set; }
        public double? IgnoreFollowFactorDistanceFromGoals { get; set; }
        public double FollowCenterFactorPercentage { get; set; } = 100;
        public double FollowSidesFactorPercentage { get; set; } = 100;
        public double FollowUpFactorPercentage { get; set; } = 100;
        public double FollowDownFactorPercentage { get; set; } = 100;

        public Func<SpaceGrid, SpaceGrid> CustomCostModifyFunction { get; set; }
        public Func<float, Point3D, float> CustomHeuristicFunction { get; set; }

        /// <summary>
        /// The cost factor of a cell at the given position to a followed path; percentages become
        /// fractions, and a cell beside no path keeps factor 1.
        /// </summary>
        public double GetFollowFactor(FollowPathPosition position)
        {
            switch (position)
            {
                case FollowPathPosition.Left:
                case FollowPathPosition.Right:
                case FollowPathPosition.Sides:
                    return FollowSidesFactorPercentage / 100;
                case FollowPathPosition.Up:
                    return FollowUpFactorPercentage / 100;
                case FollowPathPosition.Down:
                    return FollowDownFactorPercentage / 100;
                case FollowPathPosition.Center:
                    return FollowCenterFactorPercentage / 100;
                default:
                    return 1;
            }
        }
    }
}
