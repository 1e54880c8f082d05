/*
 * Prices a move into a grid position as the product of several factors: a room base cost, a
 * wall-proximity factor, an obstacle factor, a follow-path factor and a preferred-height factor.
 * Positions inside any hole short-circuit to cost 0 and difficulty 0. Every other position reports
 * difficulty 1. Obstacles arrive already inflated, so this class only tests containment. A room
 * finder is built from the space's rooms on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.Factories;
using SyveRia.Models;
using SyveRia.Models.Geometry;

// ReSharper disable RedundantArgumentDefaultValue

namespace SyveRia.Services
{
    public class DynamicCostCalculator : IDynamicCostCalculator
    {
        private readonly IRoomFinderFactory _roomFinderFactory;

        public DynamicCostCalculator(IRoomFinderFactory roomFinderFactory)
        {
            _roomFinderFactory = roomFinderFactory;
        }

        public (double cost, double difficultyLevel) GetToPositionCost(Point3<int> to, Point3<int> from, AutoRouterSpace space, McRoutingOptions options, List<(Obstacle obstacle, Polygon2D polygon2D, double minZ, double maxZ)> obstacles)
        {
            var pt2D = new Point2D(to.X, to.Y);
            var gridAbs2dPoint = new Point2D(to.X, to.Y);
            // `!= true` also covers a null Holes collection, which is treated as having no holes.
            if (space.Holes?.Any(hole => hole.EnclosesPoint(gridAbs2dPoint)) != true)
            {
                var room = _roomFinderFactory.Create(space?.Rooms).FindRoomInPt(pt2D);
                // A point that lies in no room gets a cost of 1,000,000, which strongly
                // discourages it without forbidding it.
                var currentRoomCost = room?.Cost ?? 1000000;
                var wallFactor = GetWallFactor(room, pt2D, options);
                var obstacleFactor = GetObstacleFactor(pt2D, to, obstacles);
                var totalFollowPathFactor = GetReferencePathFactor(options, to);
                var preferredHeightFactor = GetPreferredHeightsFactor(to, options, space);
                return (currentRoomCost * wallFactor * obstacleFactor * preferredHeightFactor * totalFollowPathFactor, 1);
            }

            return (0, 0);
        }

        private double GetWallFactor(AutoRouterRoom matchingRoom, Point2D pt2D, McRoutingOptions options)
        {
            // With no room, the distance is null. A null `<=` comparison is false, so the wall
            // factor stays 1.
            var distToWall = matchingRoom?.Area.ToPolyLine2D().ClosestPointTo(pt2D).DistanceTo(pt2D);
            var wallFactor = 1d;
            if (options.PreferWalls && distToWall <= options.WallAreaDepth)
            {
                // A missing WallChecker counts as approval. For example, with WallAreaDepth 500,
                // distance 0 gives 1, distance 250 gives 0.65, and distance 500 gives 0.3.
                if (options.WallChecker?.Invoke(pt2D) != false)
                    wallFactor = 1 - (distToWall.Value / options.WallAreaDepth) * 0.7;
            }

            return wallFactor;
        }

        private double GetObstacleFactor(Point2D pt2D, Point3<int> to, List<(Obstacle obstacle, Polygon2D polygon2D, double minZ, double maxZ)> obstacles)
        {
            // Each inflated obstacle whose footprint holds the point and whose Z range includes
            // to.Z adds ten times its DifficultyLevel. For example, difficulties 2 and 3 give 51,
            // and no hit gives 1.
            return obstacles
                       .Where(obstacle => obstacle.polygon2D.EnclosesPoint(pt2D) && obstacle.minZ <= to.Z && obstacle.maxZ >= to.Z)
                       .ToList()
                       .Sum(obstacle => obstacle.obstacle.DifficultyLevel * 10)
                   + 1;
        }

        private double GetReferencePathFactor(McRoutingOptions options, Point3<int> to)
        {
            var totalFollowPathFactor = 1d;
            if (options.FollowPathPosition != FollowPathPosition.None && options.PathsToFollow != null && options.PathsToFollow.Any())
            {
                // The lowest factor over all reference paths wins. A path gives the Center follow
                // factor only when the point lies on it and the Center flag is set; every other
                // case gives 1.
                totalFollowPathFactor = options.PathsToFollow.Min(path =>
                {
                    var closestPointInPath3D = new PolyLine3D(path.Path).ClosestPointTo(to.ToPoint3D());
                    var distanceClosestPointTo = closestPointInPath3D.DistanceTo(to.ToPoint3D());
                    if (Precision.AlmostEqual(distanceClosestPointTo, 0) && options.FollowPathPosition.HasFlag(FollowPathPosition.Center))
                    {
                        return options.GetFollowFactor(FollowPathPosition.Center);
                    }

                    if (Precision.AlmostEqual(distanceClosestPointTo, 0) || options.FollowPathPosition == FollowPathPosition.Center)
                    {
                        return 1;
                    }

                    return 1;
                });
            }

            return totalFollowPathFactor;
        }

        private double GetPreferredHeightsFactor(Point3<int> to, McRoutingOptions options, AutoRouterSpace space)
        {
            var preferredHeightFactor = 1d;
            if (options.HeightFactors?.Keys.Any() == true)
            {
                // Only the dictionary keys are read, as preferred Z values. This is the absolute Z
                // distance to the nearest key.
                var distFromClosestPreferred = options.HeightFactors.Keys.Select(preferredHeight => Math.Abs(to.Z - preferredHeight)).Min();
                var distToCountPoint = space.GridLength * 3;
                // The factor applies within three grid lengths and falls off linearly. For
                // example, with GridLength 100 the band is 300, so distance 0 gives 11, distance
                // 150 gives 6, and anything beyond gives 1.
                preferredHeightFactor = distFromClosestPreferred <= distToCountPoint ? 1 + (distToCountPoint - distFromClosestPreferred) / distToCountPoint * 10 : 1;
            }

            return preferredHeightFactor;
        }
    }
}
