/*
 * Finds the main pipe routes that link a set of radiators and turns each route into a pair of
 * simplified supply and return routes. FindMainRoutes builds a coarse routing space from every
 * room's area points plus the start point and orders the radiators on it. It then builds a finer
 * space from the same points and passes each non-null ordering to FindMainRoute. FindMainRoute
 * takes a detailed 2D path, may reroute the return leg for same-direction systems, offsets the
 * path into supply and return sides and simplifies both. _roomFinder is rebuilt at the start of
 * each FindMainRoutes call and read later by FindMainRoute, so FindMainRoute needs a prior
 * FindMainRoutes call on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.Factories;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Piping;
using SyveRia.Services.Factories;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Internal;
using RadiatorConnections.BL.Models.Internal.Parameters;
using RadiatorConnections.BL.Models.Internal.Results;
using Point2D = MathNet.Spatial.Euclidean.Point2D;

namespace RadiatorConnections.BL.Services.Internal
{
	/// <summary>
	/// Service for finding the main routes that run along walls connecting the radiators together
	/// </summary>
	public class MainRadiatorRouteFinderService : IMainRadiatorRouteFinderService
	{
		/// <summary>
		/// Injected collaborators, stored by the constructor exactly as given, with no null checks.
		/// </summary>
		private readonly IRadiatorOrderingService _radiatorOrderingService;
		private readonly IDetailedRouteFinderService _detailedRouteFinderService;
		private readonly IInitialRadiatorOrderService _fixedOrderService;
		private readonly IRadiatorGuideLineMakerService _radiatorGuideLineMakerService;
		private readonly IRouteOptionsProviderService _routeOptionsProviderService;
		private readonly IRouteToNeighborFinderService _routeToNeighborFinderService;
		private readonly IRouteBetweenPointsAvoidingExistingRouteService _routeService;
		private readonly IAdjacentPipeworkPartProviderService _adjacentPipeworkPartProviderService;
		private readonly IRadiatorConnectionsSpaceMaker _spaceMaker;
		private readonly IAbsolutePointToAbsoluteCellMidPointConverterFactory _pointConverterFactory;
		private readonly IRoomFinderFactory _roomFinderFactory;
		private readonly IPipeworkRouteSimplifier _pipeworkRouteSimplifier;

		/// <summary>
		/// Set from the current rooms in FindMainRoutes; FindMainRoute uses it to find the room of
		/// the last radiator.
		/// </summary>
		private IRoomFinder _roomFinder;

		/// <summary>
		/// Constructor
		/// </summary>
		public MainRadiatorRouteFinderService(
			IRadiatorOrderingService radiatorOrderingService,
			IDetailedRouteFinderService detailedRouteFinderService,
			IInitialRadiatorOrderService fixedOrderService,
			IRadiatorGuideLineMakerService radiatorGuideLineMakerService,
			IRouteOptionsProviderService routeOptionsProviderService,
			IRouteBetweenPointsAvoidingExistingRouteService routeService,
			IRouteToNeighborFinderService routeToNeighborFinderService,
			IAdjacentPipeworkPartProviderService adjacentPipeworkPartProviderService,
			IRadiatorConnectionsSpaceMaker spaceMaker,
			IAbsolutePointToAbsoluteCellMidPointConverterFactory pointConverterFactory,
			IPipeworkRouteSimplifier pipeworkRouteSimplifier,
			IRoomFinderFactory roomFinderFactory)
		{
			_radiatorOrderingService = radiatorOrderingService;
			_detailedRouteFinderService = detailedRouteFinderService;
			_fixedOrderService = fixedOrderService;
			_radiatorGuideLineMakerService = radiatorGuideLineMakerService;
			_routeOptionsProviderService = routeOptionsProviderService;
			_routeToNeighborFinderService = routeToNeighborFinderService;
			_routeService = routeService;
			_adjacentPipeworkPartProviderService = adjacentPipeworkPartProviderService;
			_spaceMaker = spaceMaker;
			_pointConverterFactory = pointConverterFactory;
			_pipeworkRouteSimplifier = pipeworkRouteSimplifier;
			_roomFinderFactory = roomFinderFactory;
		}

		/// <summary>
		/// Find the main routes
		/// </summary>
		public MainRadiatorRouteFinderResults FindMainRoutes(MainRadiatorRouteFinderParameters parameters)
		{
			var rtn = new MainRadiatorRouteFinderResults();
			var areaPoints = parameters.Space.Rooms.SelectMany(room => room.AreaPoints.Select(ap => ap.ToPoint2D())).ToList();
			// The start point is passed with the room points, so both routing spaces are built
			// over it as well.
			areaPoints.Add(parameters.StartPoint.ToPoint2D());

			// This coarse space uses RougherGridLength and serves only the ordering steps; the
			// detailed space built later uses GridLength over the same points.
			var mainFinderSpace = _spaceMaker.CreateMainRoutingSpace(parameters.Space, parameters.RougherGridLength, areaPoints);

			var converter = _pointConverterFactory.GetPointConverter(mainFinderSpace, RoutingType.Main);

			_roomFinder = _roomFinderFactory.Create(parameters.Space.Rooms);

			// When the flag is off, the empty list makes the later Concat add nothing to the
			// caller's guide lines.
			var guideLines = parameters.AddGuideLinesUnderRadiators
				? _radiatorGuideLineMakerService.CreateGuideLinesUnderRadiator(
					parameters.Radiators, parameters.MainRouteZMm, converter)
				: new List<Line3D>();

			var initialOrder = _fixedOrderService.GetInitialRadiatorOrder(new InitialRadiatorOrderServiceParameters()
			{
				Space = mainFinderSpace,
				ObstacleCostFactor = parameters.ObstacleCostFactor,
				PreferWalls = parameters.PreferWalls,
				PreferWallsFactor = parameters.PreferWallsFactor,
				RoomTypeOrderWeights = parameters.RoomTypeOrderWeights,
				GuideLines = parameters.GuideLines,
				FixedRadiatorOrdering = parameters.FixedRadiatorOrdering,
				Radiators = parameters.Radiators,
				StartPoint = parameters.StartPoint,
				GridLength = parameters.RougherGridLength
			});

			// The number of fixed radiators, or 0 when no fixed ordering is given; for example,
			// three fixed radiators give 3, which is passed as numberOfFixedRads.
			var fromIndex = parameters.FixedRadiatorOrdering?.Count ?? 0;

			// The search is capped by MaxTimeMs at 10,000, starts with no direction and gets the
			// caller's guide lines followed by any under-radiator lines.
			var orderingData = new RadiatorOrderingData()
			{
				StartDirection = null, 
				StartPoint = new ProxyPoint(parameters.StartPoint),
				MaxTimeMs = 10_000,
				Space = mainFinderSpace,
				ObstacleCostFactor = parameters.ObstacleCostFactor,
				PreferWalls = parameters.PreferWalls,
				SameDirectionSystems = parameters.SameDirectionSystems,
				PreferWallsFactor = parameters.PreferWallsFactor,
				RoomTypeOrderWeights = parameters.RoomTypeOrderWeights,
				GuideLines = parameters.GuideLines.Concat(guideLines).ToList(),
				CrossingPenaltyFactor = 1.2
			};

			//Get the ordering
			var (invert, normal) = _radiatorOrderingService.InferRadiatorOrdering(initialOrder.OrderedRadiators, orderingData, numberOfFixedRads: fromIndex);

			var detailedSpace = _spaceMaker.CreateMainRoutingSpace(
				parameters.Space,
				parameters.GridLength,
				areaPoints);

			// Each non-null ordering yields one result, so Results holds zero, one or two entries,
			// with the inverted one first.
			if (invert != null)
			{
				var result = FindMainRoute(invert, detailedSpace, parameters);
				rtn.Results.Add(result);
			}

			if (normal != null)
			{
				var result = FindMainRoute(normal, detailedSpace, parameters);
				rtn.Results.Add(result);
			}
			
			return rtn;
		}

		/// <summary>
		/// Find the main route for a specific ordering
		/// </summary>
		private MainRadiatorRouteFinderResult FindMainRoute(
			RadiatorOrderingResult orderResults,
			AutoRouterSpace detailedSpace,
			MainRadiatorRouteFinderParameters parameters)
		{
			// Both callers in this class check for null first, so this guard only matters for
			// other call paths.
			if (orderResults == null)
			{
				throw new InvalidOperationException("Radiator ordering result was null");
			}

			// Each target's XY is lifted to MainRouteZMm; this list is returned as
			// MainSupplyOrder.
			var path = orderResults.Path.Select(RouteTargets =>
				new Point3D(RouteTargets.LocationPoint.Point.X, RouteTargets.LocationPoint.Point.Y, parameters.MainRouteZMm)
			).ToList();

			// Throws when the path holds no radiator target. The near field of the last radiator
			// is switched off, so the main route runs fully to it, unless its room restricts full routes.
			var last = orderResults.Path.OfType<RadiatorRoutingTarget>().Last();
			var lastRoom = _roomFinder.FindRoomInPt(last.LocationPoint.Point2D);
			// When the point lies in no room, the near field also stays enabled.
			if (lastRoom != null && !lastRoom.IsRestrictedRouteType(RouteType.FullRoute))
			{
				last.NearFieldDisabled = true;
			}

			var invert = parameters.InvertSystems;
			// True only when both same-direction systems and inversion are set; it swaps which
			// path is offset as supply and which as return below.
			var onlySingleFlow = parameters.SameDirectionSystems && invert;
			var referenceRouteResults = _detailedRouteFinderService.GetDetailed2DPath(
				orderResults,
				detailedSpace,
				parameters,
				followDist: -1);

			// Builds the alternative path for same-direction systems; when that option is off it
			// returns the reference results unchanged.
			List<DetailedRouteResult> FullSameDirectionPath()
			{
				if (!parameters.SameDirectionSystems)
				{
					return referenceRouteResults;
				}

				// RemoveRange throws if the reference results are empty.
				var rtn = referenceRouteResults.ToList();
				//Remove the first portion of the route, it's just the return route
				rtn.RemoveRange(0, 1);

				//Remove the portion from the return route where it is supposedly the same as the first flow route
				var firstRad = orderResults.Path.FirstOrDefault(rTarget => rTarget.Type == RoutingTargetType.Radiator);
				if (firstRad != null)
				{
					// Takes the part whose start point is nearest the first radiator; the
					// predicate below returns true until that part is met, so the earlier parts
					// go. For example, with parts A, B, C, D and C nearest, A and B are removed
					// and C and D are kept.
					var nearestPart = rtn.First().RouteParts.OrderBy(
						pwp => pwp.StartPoint.ToPoint3D().DistanceTo(firstRad.LocationPoint.Point3D)).First();
					var nearPartFound = false;
					rtn.First().RouteParts.RemoveAll(
						pwp =>
						{
							if (ReferenceEquals(nearestPart, pwp))
							{
								nearPartFound = true;
							}

							return !nearPartFound;
						});
				}

				// The end of the last kept part is where the new leg starts; Last throws if no
				// parts remain.
				var previousParts = rtn.SelectMany(res => res.RouteParts).ToList();

				var options = _routeOptionsProviderService.MainRouteOptions(parameters, detailedSpace, followDist: -1);

				var existingRoute = referenceRouteResults.SelectMany(res => res.RouteParts).ToPoint3List();

				var lastPart = previousParts.Last();
				
				// The new leg starts in the heading of the final reference part, taken as end
				// minus start in XY. For example, start (0,0) and end (0,500) give (0,1,0).
				options.UseStartingDirection = true;
				var count = referenceRouteResults.Last().RouteParts.Count();
				var p1 = referenceRouteResults.Last().RouteParts.ElementAt(count - 1).EndPoint;
				var p2 = referenceRouteResults.Last().RouteParts.ElementAt(count - 1).StartPoint;
				var direction = (new Point2D(p1.X, p1.Y) - new Point2D(p2.X, p2.Y)).Normalize();
				options.StartingDirection = new Vector3D(direction.X, direction.Y, 0);
				// Routes from the end of the kept parts toward the path's first target, flattened,
				// while avoiding the whole reference route.
				var result = RouteIndividualRoute(
					detailedSpace,
					options,
					existingRoute,
					orderResults.Path.First().Flatten(),
					orderResults.Path.Last(),
					lastPart.EndPoint.ToPoint3D().ToPoint2D());

				//Add a bend joining the old route and the new one
				var newRoutePart = result.RouteParts.First();
				// A bend is added only when the old and new directions differ; it is appended to
				// the last kept result, before the new leg is added.
				if (!lastPart.Direction.IsParallelTo(
					newRoutePart.Direction))
				{
					rtn.Last().RouteParts.Add(
						new PipeBend(
							newRoutePart.StartPoint,
							lastPart.Direction,
							newRoutePart.EndPoint,
							newRoutePart.Direction));
				}

				rtn.Add(result);

				return rtn;
			}

			// Half the pipe spacing is passed as the offset to both calls; for example, 100 gives
			// 50. The boolean argument is false for supply and true for return.
			var internalOffset = parameters.DistanceBetweenPipes / 2.0;
			//Route the supply updated with final locations
			var supply = _adjacentPipeworkPartProviderService.GetAdjacentParts(
				(onlySingleFlow ? FullSameDirectionPath() : referenceRouteResults).SelectMany(
					res => res.RouteParts).ToList(),
				false,
				internalOffset);
			//Route the return with final locations
			var @return = _adjacentPipeworkPartProviderService.GetAdjacentParts((
						onlySingleFlow ? referenceRouteResults : FullSameDirectionPath()).SelectMany(res => res.RouteParts)
					.ToList(),
				true,
				internalOffset);

			// Both sides are simplified separately before they are assigned.
			var mainSupplySimple = _pipeworkRouteSimplifier.SimplifyRoute(supply);
			var mainReturnSimple = _pipeworkRouteSimplifier.SimplifyRoute(@return);

			// When inverting, the simplified routes swap roles, but MainSupplyOrder stays the
			// ordering path in either case.
			return new MainRadiatorRouteFinderResult()
			{
				MainSupplyRoute = invert ? mainReturnSimple : mainSupplySimple,
				MainSupplyOrder = path,
				MainReturnRoute = invert ? mainSupplySimple : mainReturnSimple 
			};
		}

		/// <summary>
		/// Route a route that has already occurred
		/// </summary>
		private DetailedRouteResult RouteIndividualRoute(
			AutoRouterSpace space,
			McRoutingOptions options,
			List<Point3<double>> existingRoute,
			IRoutingTarget target,
			IRoutingTarget start,
			Point2D startPoint)
		{
			// A first pass, with the target tagged as heat source and the start tagged as none,
			// gives a rough path to the neighbour.
			var result = _routeToNeighborFinderService.RouteToNeighborAvoidingExistingRoute(
				existingRoute,
				space,
				new GenericRoutingTarget(RoutingTargetType.HeatSource, target.LocationPoint, target.Direction),
				new GenericRoutingTarget(RoutingTargetType.None, start.LocationPoint, start.Direction),
				startPoint,
				options,
				true);

			// That rough path, converted to integer points, is passed with the other arguments to
			// a second call that routes from startPoint to the target.
			var detailedResult = _routeService.RouteBetweenPointsAvoidingExistingRoute(
				existingRoute, 
				space,
				target, 
				startPoint,
				options,
				result.PathParts.ToPoint3List().ToInt2List(4),
				100,
				100,
				100,
				true);

			// The result keeps the original target and start objects rather than the retagged
			// copies made for the first pass.
			return new DetailedRouteResult()
			{
				RouteParts = detailedResult.PathParts,
				End = target,
				Start = start
			};
		}
	}
}
