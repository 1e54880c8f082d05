/*
 * Turns an ordered path of routing targets into detailed 2D pipe routes, one result per
 * consecutive pair of targets. Each pair is routed by the route service against the 3D points
 * already placed, so later segments avoid earlier ones. Where the previous segment ended becomes
 * the start of the next, and its last direction becomes the next starting direction. A pipe bend
 * is added where the directions differ. The options object is changed on every pass, and the
 * previous reachable target biases the next search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.Factories;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Piping;
using MoreLinq;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Internal.Parameters;
using RadiatorConnections.BL.Models.Internal.Results;


namespace RadiatorConnections.BL.Services.Internal
{
	
	public class DetailedRouteFinderService : IDetailedRouteFinderService
	{
		private readonly IRouteOptionsProviderService _routeOptionsProviderService;
		private readonly IRouteCacheService _routeCacheService;
		private readonly IRouteBetweenPointsAvoidingExistingRouteService _routeService;
		private readonly IRoomFinderFactory _roomFinderFactory;

		public DetailedRouteFinderService(IRouteOptionsProviderService routeOptionsProviderService, 
		                                  IRouteCacheService routeCacheService,
		                                  IRouteBetweenPointsAvoidingExistingRouteService routeService,
		                                  IRoomFinderFactory roomFinderFactory)
		{
			_routeOptionsProviderService = routeOptionsProviderService;
			_routeCacheService = routeCacheService;
			_routeService = routeService;
			_roomFinderFactory = roomFinderFactory;
		}

		/// <summary>
		/// Builds a list of n-1 results for n targets in order, with fewer when a segment's route
		/// has at most one part. It throws if the path is null or empty, or if any segment cannot
		/// be routed.
		/// </summary>
		public List<DetailedRouteResult> GetDetailed2DPath(RadiatorOrderingResult orderResults, AutoRouterSpace space, MainRadiatorRouteFinderParameters parameters, int followDist)
		{
			if (orderResults?.Path?.Any() != true)
			{
				throw new ArgumentException("orderResults should have at least 1 result in the path");
			}

			var options = _routeOptionsProviderService.MainRouteOptions(parameters, space, followDist);
			// Every segment is routed with the starting normal pointing straight up along +Z.
			options.StartingNormal = new MathNet.Spatial.Euclidean.Vector3D(0,0,1);

			var detailedResults = new List<DetailedRouteResult>();
			var detailed3DPath = new List<Point3<double>>();
			MathNet.Spatial.Euclidean.Point2D? continuationPt = null;
			IRoutingTarget prevTarget = null;
			// Pairwise flattens each consecutive pair of targets, so a single-target path yields
			// no segments and an empty result.
			var segments = orderResults.Path
			                           .Pairwise((start, end) => {return (start: start.Flatten(),end: end.Flatten());})
			                           .Select((segment,index)=>(segment,index))
			                           .ToList();

			var segCount = segments.Count;
			segments.ForEach(info=>
			{
				List<IPipeworkPart> connectedParts = new List<IPipeworkPart>();
				var floatingIndex = info.Item2;
				// Cluster data for a segment is used only when DetailedPathSegments has an entry
				// at that index; otherwise null is passed.
				var clusters = floatingIndex < orderResults?.DetailedPathSegments?.Count ? orderResults.DetailedPathSegments.ElementAt(info.Item2) : null;
				
				// For every segment after the first, the starting direction is the XY projection
				// of the previous route's last part, normalised.
				if (detailedResults.Count >= 1)
				{
					var lastIndex = detailedResults.Last().RouteParts.Count() - 1;
					var lastPt1 = detailedResults.Last().RouteParts.ElementAt(lastIndex).EndPoint;
					var lastPt2 = detailedResults.Last().RouteParts.ElementAt(lastIndex).StartPoint;
					var lastDirection = (new MathNet.Spatial.Euclidean.Point2D(lastPt1.X, lastPt1.Y) - new MathNet.Spatial.Euclidean.Point2D(lastPt2.X, lastPt2.Y));
					var normalized = lastDirection.Normalize();
					options.StartingDirection = new MathNet.Spatial.Euclidean.Vector3D(normalized.X, normalized.Y, 0);
				}
								

				var startPoint = continuationPt ?? info.segment.start.LocationPoint.Point2D;
				
				var restOfPipePtsWithoutVerticalBend = (parameters.RougherGridLength - (int)space.GridLength);
				var distTillEnd = 100 - restOfPipePtsWithoutVerticalBend;
				// This reduces to (100 + (int)GridLength) * 3; for example, with grid length 10 it
				// gives 330 whatever RougherGridLength is.
				var lockedInDistance = (parameters.RougherGridLength + distTillEnd) * 3; // ensures no collisions with existing pts when between two places in space

				// Only a previous target still marked reachable becomes a bias; otherwise any
				// earlier bias is cleared.
				if (prevTarget?.IsReachable ?? false)
				{
					options.RoutingBiases = new List<IRoutingBias>()
					{
						prevTarget.ToRoutingBias()
					};
				}
				else
				{
					options.RoutingBiases = null;
				}

				var roomFinder = _roomFinderFactory.Create(space.Rooms);

				// The end target is cloned, so marking it unreachable below leaves the caller's
				// path untouched.
				var cloned = info.segment.end.DeepClone();
				var roomResult = roomFinder.FindRoomInPt(cloned.LocationPoint.Point2D);
				// An inner Branch target that lies in a restricted or NoEntryOrForcedHorizontal
				// room is marked unreachable, so it will not bias the next segment.
				if ((roomResult?.IsRestrictedRoomType()==true ||roomResult?.RouteTypeConstrain == RouteType.NoEntryOrForcedHorizontal)
				    && info.Item2 > 0 
				    && info.Item2 + 1 < segCount 
				    && cloned.Type==RoutingTargetType.Branch)
				{
					if (cloned is RadiatorRoutingTarget t)
					{
						t.IsReachable = false;
					}
				}

				var results = _routeService.RouteBetweenPointsAvoidingExistingRoute(detailed3DPath, space, cloned, startPoint, options, clusters,lockedInDistance,(int)space.GridLength * 2,100, avoidExistingPath:true);

				if (results?.NeighborPoint == null)
				{
					throw new InvalidOperationException($"No route found between {info.segment.start.LocationPoint.Point.X},{info.segment.start.LocationPoint.Point.Y} and {info.segment.end.LocationPoint.Point.X},{info.segment.end.LocationPoint.Point.Y}");
				}

				// With zero or one part, nothing is recorded, and continuationPt and prevTarget
				// keep their old values, so the next segment starts from the same point.
				if (results.PathParts?.Any() != true || results.PathParts.Count == 1)
				{
					return; //ignore the first point.. this way first point is where the error is thrown 
				}
				
				continuationPt = results.PathParts.Last().EndPoint.ToPoint3D().ToPoint2D();
				if (detailedResults.Any()&&!detailedResults.Last().RouteParts.Last().Direction.IsParallelTo(results.PathParts.First().Direction))
				{
					var last = detailedResults.Last().RouteParts.Last();
					var bend = new PipeBend(last.EndPoint, last.Direction, results.PathParts.First().StartPoint, results.PathParts.First().Direction);
					connectedParts.Add(bend);
				}
				
				connectedParts.AddRange(results.PathParts);
				// The new points are added so that later segments route around them.
				detailed3DPath.AddRange(results.PathParts.ToPoint3List()); 
				detailedResults.Add(new DetailedRouteResult()
				{
					Start = info.segment.start,
					End = info.segment.end,
					RouteParts = connectedParts
				});
				prevTarget = cloned;
			});

			options.RoutingBiases = null;
			return detailedResults;
		}
	}
}
