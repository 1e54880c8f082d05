/*
 * Holds the values used to update one cell: wall preference settings, the obstacle check type, the
 * Z range CellLoZ to CellHiZ, obstacles, the matching room, the cell's 2D centre and polygon, and
 * height factors. Every property is fixed at construction except WallChecker, which has a setter.
 */
using System.Collections.Generic;
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Extensions;

namespace SyveRia.Models.Parameters
{
	public class UpdateCellArgs
	{
		/// <summary>
		/// Arguments are positional, and neighbouring ones such as cellLoZ, cellHiZ and
		/// distanceToWall share the type double, so a swapped order still compiles; keep every call
		/// site in this order.
		/// </summary>
		public UpdateCellArgs(
			bool preferWalls,
			double preferWallsFactor,
			double wallAreaDepth,
			ObstacleCheckerType obstacleCheckerType,
			SpaceGrid grid,
			double cellLoZ,
			double cellHiZ,
			double distanceToWall,
			double smallestNearWallCostMultiplier,
			List<Obstacle> obstacles,
			AutoRouterRoom matchingRoom,
			double obstacleCostFactor,
			Point2D nodeCenterAbs2D,
			Polygon2D nodePolygon2D,
			Dictionary<int, double> heightFactors,
			McRoutingOptions.NearWallChecker wallChecker)
		{
			PreferWalls = preferWalls;
			PreferWallsFactor = preferWallsFactor;
			WallAreaDepth = wallAreaDepth;
			ObstacleCheckerType = obstacleCheckerType;
			Grid = grid;
			CellLoZ = cellLoZ;
			CellHiZ = cellHiZ;
			DistanceToWall = distanceToWall;
			SmallestNearWallCostMultiplier = smallestNearWallCostMultiplier;
			Obstacles = obstacles;
			MatchingRoom = matchingRoom;
			ObstacleCostFactor = obstacleCostFactor;
			NodeCenterAbs2D = nodeCenterAbs2D;
			NodePolygon2D = nodePolygon2D;
			HeightFactors = heightFactors;
			WallChecker = wallChecker;
		}

		public bool PreferWalls { get;}
		public double PreferWallsFactor { get;}
		public double WallAreaDepth { get;}
		public ObstacleCheckerType ObstacleCheckerType { get;}
		public SpaceGrid Grid { get;}
		public double CellLoZ { get;}
		public double CellHiZ { get;}
		public double DistanceToWall { get;}
		public double SmallestNearWallCostMultiplier { get; }
		/// <summary>
		/// The lists and the dictionary are stored as given, so later edits by the caller are
		/// visible through these properties.
		/// </summary>
		public List<Obstacle> Obstacles { get; }
		public AutoRouterRoom MatchingRoom { get; }
		public double ObstacleCostFactor { get; }
		public Point2D NodeCenterAbs2D { get; }
		public Polygon2D NodePolygon2D { get; }

		public Dictionary<int, double> HeightFactors { get; }
		public McRoutingOptions.NearWallChecker WallChecker { get; set; }
	}
}
