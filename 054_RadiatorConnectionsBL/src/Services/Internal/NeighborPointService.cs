/*
 * Ranks the targets reachable from the end of a path by routing cost. Each target's route from the
 * path's last point comes from the optional cache or, on a miss, is routed around the detailed
 * path and stored back. Copies of the routes then get a room-type discount and are sorted, with
 * routes that cross the existing path weighed 1.2 times for ordering only.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using MoreLinq;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models.Internal.Results;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RadiatorConnections.BL.Services.Internal
{
	public class NeighborPointService : INeighborPointService
	{
		private static double crossesExistingPathMultiplier = 1.2;
		private readonly IRouteToNeighborFinderService _routeToNeighborFinderService;
		private readonly IRoomOrderWeightCalculatorService _roomOrderWeightCalculatorService;

		public NeighborPointService(
			IRouteToNeighborFinderService routeToNeighborFinderService,
			IRoomOrderWeightCalculatorService roomOrderWeightCalculatorService)
		{
			this._routeToNeighborFinderService = routeToNeighborFinderService;
			this._roomOrderWeightCalculatorService = roomOrderWeightCalculatorService;
		}

		public NeighborPointsResult GetOrderedNeighbors(
			List<Int2> path,
			List<Int2> detailedPath,
			HashSet<IRoutingTarget> availableTargets,
			IRoutingTarget current,
			AutoRouterSpace space,
			IRouteCacheService routeCacheService,
			McRoutingOptions options,
			Dictionary<string, int> roomTypeOrderDiscountPercentanges)
		{
			if (path == null || !path.Any())
			{
				throw new ArgumentException("path should have at least 1 item");
			}

			var currentPoint = new Point2D(path.Last().X, path.Last().Y);
			var allNeighbors = new List<NeighborPointResult>();

			foreach (var neighborTarget in availableTargets)
			{
				// Entries are keyed by the path's last grid point and the target's grid location;
				// with a null cache service every target is routed afresh.
				var cachedResult = routeCacheService?.GetRouteBetweenPoints(path.Last(), neighborTarget.LocationPoint.Int2);

				if (cachedResult == null)
				{
					cachedResult = this._routeToNeighborFinderService.RouteToNeighborAvoidingExistingRoute(
					detailedPath.Select(p => new Point3<double>(p.X, p.Y, 0)).ToList(),
					space,
					neighborTarget,
					current,
					currentPoint,
					options,
					false);

					if (routeCacheService != null)
					{
						routeCacheService.SetRouteBetweenPoints(path.Last(), neighborTarget.LocationPoint.Int2, cachedResult);
					}
				}

				// A copy is ranked and discounted below, so the cached result keeps its own cost.
				allNeighbors.Add(new NeighborPointResult { NeighborPoint = cachedResult.NeighborPoint, PathParts = cachedResult.PathParts, PathCost = cachedResult.PathCost, CrossesExistingPath = cachedResult.CrossesExistingPath });
			}

			// The caller's options object is left without routing biases after this call.
			options.RoutingBiases = null;

			// This counts the steps already taken, and the discount lookup gets both that count
			// and that count plus the remaining targets: a 3-point path with 4 targets gives 2 and
			// 6.
			var currentCount = path.Count - 1;

			// Routes without path parts skip the discount but still take part in the ordering.
			allNeighbors
				.Where(result => result.PathParts?.Any() == true)
				.ForEach((result) =>
				{
					var discountPercentage = this._roomOrderWeightCalculatorService.GetRoomTypeDiscount(
						space,
						result.NeighborPoint,
						roomTypeOrderDiscountPercentanges,
						currentCount,
						currentCount + availableTargets.Count);
					// A 20 percent discount turns a cost of 100 into 80.
					var penalty = result.PathCost * ((100d - discountPercentage) / 100d);
					// The discounted cost is written onto the copy, not onto the cached result.
					result.PathCost = penalty;
				});

			// The multiplier only changes the sort key: a crossing route of cost 80 sorts as 96,
			// after an uncrossing 90, while its PathCost stays 80.
			return new NeighborPointsResult
			{
				OrderedResults = allNeighbors
					.Select(result => (result.PathCost * (result.CrossesExistingPath ? NeighborPointService.crossesExistingPathMultiplier : 1), result))
					.OrderBy(info => info.Item1)
					.Select(i => i.Item2)
					.ToList(),
			};
		}
	}
}
