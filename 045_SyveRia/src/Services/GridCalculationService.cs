/*
 * Works on integer X/Y grid steps. It reduces point pairs to raw or unit offsets, reads a path's
 * last segment, projects the next straight-ahead cell, counts cells back from a path's end, and
 * names a turn between two headings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Enums;
using SyveRia.Interfaces;
using SyveRia.Models.Geometry;
using MoreLinq;

namespace SyveRia.Services
{
	public class GridCalculationService : IGridCalculationService
	{
		/// <summary>
		/// Checks dir1's X before its Y, so a diagonal heading follows the X rules. With heading
		/// (1,0), a dir2 of (0,1) gives Left, and a zero dir1 gives Stay.
		/// </summary>
		public Direction GetRelativeTurnDirection(Int2 dir1, Int2 dir2)
		{
			if (dir1.X == 1)
				switch (dir2.Y)
				{
					case -1:
						return Direction.Right;
					case 1:
						return Direction.Left;
					default:
						return Direction.Forward;
				}

			if (dir1.X == -1)
				switch (dir2.Y)
				{
					case -1:
						return Direction.Left;
					case 1:
						return Direction.Right;
					default:
						return Direction.Forward;
				}

			if (dir1.Y == 1)
				switch (dir2.X)
				{
					case -1:
						return Direction.Left;
					case 1:
						return Direction.Right;
					default:
						return Direction.Forward;
				}

			if (dir1.Y == -1)
				switch (dir2.X)
				{
					case -1:
						return Direction.Right;
					case 1:
						return Direction.Left;
					default:
						return Direction.Forward;
				}

			return Direction.Stay;
		}

		public Int2 GetRelativeNeighboringCoordinatesForPoint(Int2 startPt, Int2 endPt)
		{
			var relativeCoordinates = new Int2(endPt.X - startPt.X, endPt.Y - startPt.Y);
			// Divides each nonzero component by its magnitude to keep only its sign: going from
			// (2,3) to (5,1) gives (3,-2), then (1,-1).
			relativeCoordinates.X = relativeCoordinates.X != 0 ? relativeCoordinates.X / Math.Abs(relativeCoordinates.X) : relativeCoordinates.X;
			relativeCoordinates.Y = relativeCoordinates.Y != 0 ? relativeCoordinates.Y / Math.Abs(relativeCoordinates.Y) : relativeCoordinates.Y;

			return relativeCoordinates;
		}

		public int DistanceAlongPath(List<Int2> path, Int2 coordinate)
		{
			// A null coordinate counts as the whole path length.
			if (coordinate == null)
				return path.Count;
			if (!path.Contains(coordinate))
				throw new ArgumentException("Coordinate is not in path");

			// TakeUntil keeps items up to and including the first match, so counting back from the
			// end gives a 1-based distance: coordinate b in [a,b,c] gives 2.
			return path.AsEnumerable().Reverse().TakeUntil(cell => cell.X == coordinate.X && cell.Y == coordinate.Y).Count();
		}

		public Int2 GetLastPathSegmentDirection(List<Int2> path)
		{
			if (path.Count < 2)
				return new Int2(0, 0);
			var secondLast = path.ElementAt(path.Count - 2);
			var last = path.Last();

			return GetRelativeCoordinatesForPoint(secondLast, last);
		}

		public Int2 GetRelativeCoordinatesForPoint(Int2 startPt, Int2 endPt)
		{
			return new Int2(endPt.X - startPt.X, endPt.Y - startPt.Y);
		}

		public Int2 GetForwardPreferredCellForLastPathSegment(List<Int2> path, List<Int2> neighbors)
		{
			if (path.Count < 2)
				return null;

			var last = path.Last();
			var lastDir = GetLastPathSegmentDirection(path);

			// Adds the raw last-segment offset, not a unit step: a path ending (2,3),(3,3) gives
			// (4,3).
			return new Int2(last.X + lastDir.X, last.Y + lastDir.Y);
		}
	}
}
