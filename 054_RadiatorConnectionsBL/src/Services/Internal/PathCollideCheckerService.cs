/*
 * Tells whether two 2D paths cross: both are simplified, cut into segments between consecutive
 * points, and every segment pair is tested for intersection.
 */
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using SyveRia.Interfaces;
using SyveRia.Models.Geometry;
using MoreLinq;
using RadiatorConnections.BL.Interfaces.Internal;
using System.Collections.Generic;
using System.Linq;

namespace RadiatorConnections.BL.Services.Internal
{
	public class PathCollideCheckerService : IPathCollideCheckerService
	{
		private readonly IRoute2DSimplifier _route2DSimplifier;

		public PathCollideCheckerService(
			IRoute2DSimplifier route2DSimplifier)
		{
			this._route2DSimplifier = route2DSimplifier;
		}

		public bool DoPathsCollide2D(List<Point2<double>> path1, List<Point2<double>> path2)
		{
			var path1Simpl = this._route2DSimplifier.SimplifyRoute(path1.Select(p => new Point2D(p.X, p.Y)).ToList());
			var neighborPathSegments = this._route2DSimplifier.SimplifyRoute(path2.Select(p => new Point2D(p.X, p.Y)).ToList()).Pairwise((p1, p2) => new LineSegment2D(p1, p2));
			var pathSoFarSegments = path1Simpl.Pairwise((p1, p2) => new LineSegment2D(p1, p2)).ToList();

			// Segment pairs within 5 degrees of parallel do not count as crossing, and a path that
			// simplifies to fewer than two points has no segments, so the result is false.
			return neighborPathSegments.Any(neighborSegment => pathSoFarSegments.Any(pathSoFarSegment => neighborSegment.TryIntersect(pathSoFarSegment, out _, Angle.FromDegrees(5))));
		}
	}
}
