/*
 * Gathers a grid, a space, obstacles, one grid position and wall and cost settings copied from
 * routing options into a single parameter object.
 */
using System.Collections.Generic;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces.AStar;

namespace SyveRia.Models.Parameters
{
	public class CreateCellArgs
	{
		public CreateCellArgs()
		{
		}

		/// <summary>
		/// options and gridPos must not be null. AdditionalObstacles and Room are not set here and
		/// stay null unless assigned afterwards.
		/// </summary>
		public CreateCellArgs(SpaceGrid grid, AutoRouterSpace space, List<Obstacle> allObstacles, McRoutingOptions options, IGridIndex gridPos, double distanceToWall)
		{
			Grid = grid;
			Space = space;
			AllObstacles = allObstacles;

			ObstacleCostFactor = options.ObstacleCostFactor;

			X = gridPos.X;
			Y = gridPos.Y;
			Z = gridPos.Z;
			DistanceToWall = distanceToWall;
			PreferWalls = options.PreferWalls;
			PreferWallsFactor = options.PreferWallsFactor;
			WallAreaDepth = options.WallAreaDepth;
			HeightFactors = options.HeightFactors;
			// The options value MinPercentageNearWall is stored under the name
			// SmallestNearWallCostMultiplier.
			SmallestNearWallCostMultiplier = options.MinPercentageNearWall;
			ObstacleCheckerType = options.ObstacleCheckType;
			WallChecker = options.WallChecker;
			RouteType = options.RouteType;
		}

		public SpaceGrid Grid { get; set; }
		public AutoRouterSpace Space { get; set; }
		public List<Obstacle> AllObstacles { get; set; }
		public List<Obstacle> AdditionalObstacles { get; set; }
		public AutoRouterRoom Room { get; set; }
		public double ObstacleCostFactor { get; set; }
		public int X { get; set; }
		public int Y { get; set; }
		public int Z { get; set; }

		/// <summary>
		/// Get-only, so only the parameterized constructor sets it; the parameterless constructor
		/// leaves it at 0.
		/// </summary>
		public double DistanceToWall { get; }
		public bool PreferWalls { get; set; }
		public double PreferWallsFactor { get; set; }
		public double WallAreaDepth { get; set; }
		public Dictionary<int, double> HeightFactors { get; set; }
		public double SmallestNearWallCostMultiplier { get; set; }
		public RouteType RouteType { get; set; }
		public ObstacleCheckerType ObstacleCheckerType { get; set; }
		public McRoutingOptions.NearWallChecker WallChecker { get; set; }
	}
}
