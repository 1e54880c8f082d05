/*
 * Builds routing spaces for two stages from a given space: a one-cell-thick main layer for the
 * trunk route, and a box around a single radiator whose floor is shifted so the main route's
 * height falls on a cell middle.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Services;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RadiatorConnections.BL.Services.Internal
{
	public class RadiatorConnectionsSpaceMaker : IRadiatorConnectionsSpaceMaker
	{
		public AutoRouterSpace CreateMainRoutingSpace(
			AutoRouterSpace space,
			int gridLength,
			List<Point2D> limitAreaPoints)
		{
			var mainRoutingSpace = space.DeepClone();
			mainRoutingSpace.GridLength = gridLength;
			// The layer spans half a cell below and above Z 0; integer halving drops the fraction,
			// so a grid of 25 gives a floor of -12.
			mainRoutingSpace.LeftBottomPoint.Z = -(gridLength /2);
			mainRoutingSpace.Size.Z = gridLength;
			mainRoutingSpace.Obstacles = mainRoutingSpace.Obstacles ?? new List<Obstacle>();

			// Without limit points the search area from the given space is kept.
			if (limitAreaPoints != null && limitAreaPoints.Any())
			{
				var limitArea = new BoundingBoxRoutingAreaService().GetRoutingAreaByPoints(limitAreaPoints, gridLength/2, gridLength * 2);

				mainRoutingSpace.SearchArea = new Polygon2D(limitArea);
			}

			return mainRoutingSpace;
		}

		public AutoRouterSpace CreateRadiatorsRoutingSpace(
			AutoRouterSpace space,
			Radiator rad,
			int gridLength,
			double mainRouteZ)
		{
			var radRoutingSpace = space.DeepClone();
			radRoutingSpace.GridLength = gridLength;
			var radiatorBoundingBox = rad.GetBoundingBox(1000);
			radRoutingSpace.LeftBottomPoint = radiatorBoundingBox.Item1.ToPoint3();
			radRoutingSpace.LeftBottomPoint.Z = space.LeftBottomPoint.Z;

			// A route below the radiator floor pulls the floor two cells beneath it: route -300,
			// floor 0, grid 50 gives -400, and alignment then gives -425.
			if (mainRouteZ < radRoutingSpace.LeftBottomPoint.Z)
			{
				radRoutingSpace.LeftBottomPoint.Z = mainRouteZ - (gridLength * 2);
			}
			
			// Aligns the floor so the main route Z falls on a cell middle: with grid 50, route Z 0
			// and floor -120, the remainder is 20 and the floor becomes -125.
			var zRemainder = Math.Abs(mainRouteZ - radRoutingSpace.LeftBottomPoint.Z) % gridLength;
			radRoutingSpace.LeftBottomPoint.Z += zRemainder - (gridLength /2);

			// Height runs from the aligned floor up to the top of the radiator box.
			radRoutingSpace.Size = new Point3<double>(
				radiatorBoundingBox.Item2.X - radiatorBoundingBox.Item1.X,
				radiatorBoundingBox.Item2.Y - radiatorBoundingBox.Item1.Y,
				radiatorBoundingBox.Item2.Z - radRoutingSpace.LeftBottomPoint.Z);
			radRoutingSpace.Obstacles = radRoutingSpace.Obstacles ?? new List<Obstacle>();

			return radRoutingSpace;
		}
	}
}
