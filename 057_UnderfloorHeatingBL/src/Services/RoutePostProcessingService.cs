/*
 * Cleans up pipe routes produced by a grid router so that they sit neatly in the room. The zigzag
 * entry point re-snaps each route's cells to grid indices. It then repeatedly scans short index
 * windows, classifies them by segment length, turn angle and turn sense, and deletes the cells
 * that form small zigzags before rebuilding the point route through the injected simplifier. The
 * wall-distance entry point gathers room and obstacle edges and, for each route, pushes straight
 * runs and small U-bumps toward the nearest parallel wall until they sit the configured distance
 * from it. It then strips reversals, duplicate points and short self-crossings. Every edit is made
 * in place on the GridPath lists held by the result, so detection and repair alternate on the same
 * list and each step sees the changes made by the earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using SyveRia.Extensions;
using SyveRia.Extensions.MathNet;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Grid;
using SyveRia.Utils.MathNet;
using MoreLinq;
using UnderfloorHeating.BL.Enums;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Interfaces.Routing;
using UnderfloorHeating.Common.Models;
using UnderfloorHeating.Common.Models.Routing;
using static SyveRia.Extensions.Point2DExtensions;
using static SyveRia.Extensions.DoubleExtensions;
using static System.Math;

namespace UnderfloorHeating.BL.Services
{
  public class RoutePostProcessingService : IRoutePostProcessingService
  {
    /// <summary>
    /// Angular slack used by the wall-offset pass in FixRoutesDistances and FixDistanceToRefSegment
    /// when deciding whether a route segment runs alongside a wall or reference segment.
    /// </summary>
    private static readonly Angle ParallelTolerance = Angle.FromDegrees(2);

    /// <summary>
    /// Turns a list of cell points into the simplified point sequence stored in Route2DPath, and
    /// splits moved points into segments in the wall-offset pass.
    /// </summary>
    private IRoute2DSimplifier _simplifier;

    public RoutePostProcessingService(IRoute2DSimplifier simplifier)
    {
      _simplifier = simplifier;
    }

    /// <summary>
    /// Per route, refreshes cell indices, removes zigzags on the grid path in place, and then
    /// replaces the matching Route2DPath with a simplified polyline of the cleaned cells while
    /// keeping its original cost.
    /// </summary>
    public void RemoveZigZagPatterns(BranchAndBoundRouterResult result)
    {
      // A missing result or grid leaves everything untouched, because index snapping needs the
      // grid.
      if (result?.Grid == null)
        return;
      // Iterates by Routes.Count but reads GridRoutes[i], so both lists must be index-aligned and
      // GridRoutes must be at least as long as Routes.
      for (int i = 0; i < result.Routes.Count; i++)
      {
        var gridRoute = result.GridRoutes[i];
        // Detection works on cell indices, not points, so indices are re-derived from the current
        // points first; otherwise cells moved by earlier passes would be judged at stale grid
        // positions.
        FixesIndexes(gridRoute, result.Grid);
        RemoveZigZagPatterns(gridRoute, result.Grid);
        result.GridRoutes[i] = gridRoute;
        // Point.Value throws if any cell has no point, so every cell in the path must carry one
        // here.
        result.Routes[i] = new Route2DPath(result.Routes[i].Cost,
          _simplifier.SimplifyRoute(gridRoute.GridPath.Select(gc => gc.Point.Value).ToList()));
      }
    }

    /// <summary>
    /// Runs the pattern-based wall fix and reports failure as false instead of throwing. Changes
    /// made to result before an exception remain in place.
    /// </summary>
    public bool TryFixWallDistances(BranchAndBoundRouteParameters parameters, BranchAndBoundRouterResult result,
      bool backupOriginal = true)
    {
      try
      {
        FixWallDistances(parameters, result, backupOriginal);
        return true;
      }
      catch (Exception e)
      {
        return false;
      }
    }

    /// <summary>
    /// Delegates to the pattern-based pass; the route lists in result are modified in place.
    /// </summary>
    public void FixWallDistances(BranchAndBoundRouteParameters parameters, BranchAndBoundRouterResult result,
      bool backupOriginal = true)
    {
      FixWallDistancesUsingPatterns(parameters, result);
    }

    /// <summary>
    /// Applies the segment-offset approach once for each room edge, in edge order, so moves made
    /// against one edge are visible when the next edge is processed.
    /// </summary>
    public void FixWallDistancesOriginal(BranchAndBoundRouteParameters parameters,
      BranchAndBoundRouterResult result)
    {
      parameters.Room.Area.Edges.ToList()
        .ForEach((LineSegment2D edge) => { FixRoutesDistances(result.GridRoutes, edge, parameters); });
      result.GridRoutes = result.GridRoutes;
    }

    /// <summary>
    /// Two passes per route. First, segments parallel to the wall and within range are moved to
    /// DistanceFromWall. Then the moved points are simplified into long reference segments, and
    /// PatternTurn segments parallel to those are moved to one cell size from them. The collected
    /// moves are applied to the cells only at the end.
    /// </summary>
    private void FixRoutesDistances(List<GridRoute2DPathWithCost> routes, LineSegment2D wallSeg,
      BranchAndBoundRouteParameters parameters)
    {
      for (int j = 0; j < routes.Count; j++)
      {
        var movedCells = new List<(GridCell cell, Point2D newPoint)>();
        var gridRoute = routes[j];

        var distFromWall = parameters.DistanceFromWall;
        // Segments farther than this from the wall are left alone. Example: cell size 0.2 and wall
        // distance 0.1 give (0.2 + 0.1) × 0.95 = 0.285.
        var maxDistToWall = (gridRoute.GridPath.First().CellSize + distFromWall) * 0.95;

        // refIsBound is true here, so a segment is adjusted only when its probe point projects
        // inside the wall segment.
        var patternSegs = gridRoute.GetRouteSegmentsByType(RouteSegmentType.PatternTurn | RouteSegmentType.Generic,
          wallSeg, ParallelTolerance);

        patternSegs.ForEach(seg =>
        {
          movedCells.AddRange(FixDistanceToRefSegment(seg, wallSeg, maxDistToWall, gridRoute, distFromWall, true));
        });

        // Only moved runs at least 60% as long as the wall become references for the second pass.
        // This keeps short accidental moves from dragging neighbouring rows.
        var minRefSegLen = wallSeg.Length * 0.6;
        var parallelSegs = gridRoute.GetRouteSegmentsByType(RouteSegmentType.PatternTurn, wallSeg, ParallelTolerance);
        var movedPoints = movedCells.Select(mc => mc.newPoint).ToList();
        // Pairwise turns the simplified moved points into consecutive segments, e.g. points A, B,
        // C become AB and BC.
        var movedSegs = _simplifier.SimplifyRoute(movedPoints).Pairwise((f, s) => new LineSegment2D(f, s))
          .Where(s => s.Length >= minRefSegLen)
          .ToList();

        var cs = gridRoute.GridPath.First().CellSize;

        // The second pass reaches just under two cells and targets exactly one cell size, which
        // keeps the next row one cell from the row that was moved against the wall.
        double maxDist = cs * 1.95;

        movedSegs.ToList().ForEach(ms =>
        {
          parallelSegs.ForEach(seg =>
          {
            movedCells.AddRange(FixDistanceToRefSegment(seg, ms, maxDist, gridRoute, cs, false));
          });
        });

        // Moves are matched to cells by point equality, and the first recorded move for a point
        // wins. A default tuple from FirstOrDefault means no move was recorded for that cell.
        gridRoute.GridPath.ForEach(gc =>
        {
          var movedCell = movedCells.FirstOrDefault((mvc) => mvc.cell.Point == gc.Point);
          if (movedCell.cell != null || movedCell.newPoint != default(Point2D))
            gc.Point = movedCell.newPoint;
        });

        // Cells that were moved onto the same point collapse into one; the first occurrence in
        // path order is kept.
        gridRoute.GridPath = gridRoute.GridPath.DistinctBy(gc => gc.Point).ToList();
      }
    }

    /// <summary>
    /// Computes, without applying, the translation that brings every path cell lying on seg to
    /// targetDist from reftSeg. Non-parallel segments, segments already at the target, and segments
    /// out of range yield an empty list. All cells on seg receive the same offset, so the segment
    /// moves rigidly.
    /// </summary>
    List<(GridCell cell, Point2D newPoint)> FixDistanceToRefSegment(LineSegment2D seg, LineSegment2D reftSeg,
      double rangeDist, GridRoute2DPathWithCost gridRoute, double targetDist, bool refIsBound = true)
    {
      var movedCells = new List<(GridCell cell, Point2D newPoint)>();
      // ParallelTolerance is used here as an angle, so the two directions may differ by up to 2
      // degrees.
      if (!seg.Direction.IsParallelTo(reftSeg.Direction, ParallelTolerance))
        return movedCells;

      var refL = reftSeg.ToLine2D();

      var sp = seg.StartPoint;
      // With refIsBound, the closest point is clamped to the reference segment, so its distance
      // can exceed the perpendicular distance.
      var closestTo = refL.ClosestPointTo(seg.StartPoint, refIsBound);
      var currDist = closestTo.DistanceTo(sp);

      if (refIsBound)
      {
        // LineSegment2D.Direction is a unit vector, so the probe moves half a unit along the
        // segment from its start rather than to its midpoint.
        sp = sp.Move(seg.Direction.ScaleBy(0.5));
        closestTo = refL.ClosestPointTo(sp, true);
        currDist = closestTo.DistanceTo(sp);

        var closestToWithoutBound = refL.ClosestPointTo(sp, false);
        var distToWithourBound = closestToWithoutBound.DistanceTo(sp);

        // Equal clamped and unclamped distances mean the probe's foot falls within the wall
        // segment. Otherwise seg lies beyond the wall's end and is skipped.
        var nearlyEqualDist = distToWithourBound.NearlyEquals(currDist);

        if (!nearlyEqualDist)
          return movedCells;
      }

      double gridSize = gridRoute.GridPath.First().CellSize;
      // Only strictly positive distances below rangeDist qualify. A segment lying on the reference
      // or beyond the range is never moved.
      if (currDist.MeaningfullyLessThan(rangeDist) && currDist.MeaningfullyGreaterThan(0))
      {
        var dir = closestTo - sp;
        var l = dir.Length;
        double mulBy = 0;
        // Too far from the reference: move toward it by l − targetDist. Example: l = 0.25,
        // targetDist = 0.1 gives mulBy = 0.6, a 0.15 shift that leaves 0.1.
        if (targetDist.MeaningfullyLessThan(l))
        {
          mulBy = (l - targetDist) / l;
        }
        else if (targetDist.MeaningfullyGreaterThan(l) && targetDist.MeaningfullyLessThanOrEqual(gridSize))
        {
          dir = dir.Negate();
          mulBy = (targetDist - l) / l;
        }

        // mulBy stays 0 when the distance already equals the target or the target exceeds the grid
        // size; then nothing moves.
        if (!mulBy.MeaningfullyGreaterThan(0))
          return movedCells;

        dir = dir.ScaleBy(mulBy);
        // Cells within the tolerance of zero distance from seg are treated as lying on it; this
        // includes both endpoints and any intermediate cells of that straight run.
        gridRoute.GridPath.Where(gc => seg.DistanceTo(gc.Point.Value).MeaningfullyLessThanOrEqual(0))
          .ToList().ForEach(gc =>
          {
            var newPoint = gc.Point.Value.Move(dir);
            movedCells.Add((gc, newPoint));
          });
      }

      return movedCells;
    }

    /// <summary>
    /// Replaces each cell's Index with the grid cell nearest to its current point, so index-based
    /// pattern checks reflect points that earlier steps moved off-grid.
    /// </summary>
    void FixesIndexes(GridRoute2DPathWithCost gridRoute, TravelingSalesManGrid2D grid)
    {
      foreach (var gc in gridRoute.GridPath)
      {
        gc.Index = grid.GetNearestCell(gc.Point.Value, false);
      }
    }

    /// <summary>
    /// Repeats find-and-fix until no window matches. Each matched window removes at least one cell,
    /// so the path shrinks every round.
    /// </summary>
    private void RemoveZigZagPatterns(GridRoute2DPathWithCost original, TravelingSalesManGrid2D grid)
    {
      var cellSize = grid.CellSize;

      var path = original.GridPath.ConvertAll(p => p.Index);

      RouteSubPattern pattern = null;
      bool foundValid;
      do
      {
        // Scanning resumes two positions before the last match, because deletions can create a new
        // pattern that starts slightly earlier. Example: a match at index 5 restarts at 3; a match
        // at 0 or 1 restarts at 0.
        var startIndex = (pattern?.Indices[0] ?? 0) - 2;
        if (startIndex < 0)
          startIndex = 0;

        pattern = FirstValidPattern(path, startIndex);
        foundValid = pattern != null;
        if (foundValid)
          ApplyFixToPattern(original, pattern, cellSize);
        // The index list is rebuilt after each fix because removals shift every later position.
        path = original.GridPath.ConvertAll(p => p.Index);
      } while (foundValid);
    }


    /// <summary>
    /// Deletes the cells that form the detected detour. Where two cells go, the higher index is
    /// removed first so the lower index still points at the intended cell.
    /// </summary>
    private void ApplyFixToPattern(GridRoute2DPathWithCost original, RouteSubPattern pattern, double cellSize)
    {
      switch (pattern.Type)
      {
        case SubPatternType.None: return;
        case SubPatternType.ZigZag_AABA:
          original.GridPath.RemoveAt(pattern.Indices[3]);
          break;
        case SubPatternType.ZigZag_AABBS:
          original.GridPath.RemoveAt(pattern.Indices[4]);
          original.GridPath.RemoveAt(pattern.Indices[3]);
          break;
        case SubPatternType.ZigZag_A90A90BS:
          original.GridPath.RemoveAt(pattern.Indices[2]);
          original.GridPath.RemoveAt(pattern.Indices[1]);
          break;
        case SubPatternType.ZigZag_AAB90S:
          original.GridPath.RemoveAt(pattern.Indices[3]);
          break;
        case SubPatternType.ZigZag_ABA:
          original.GridPath.RemoveAt(pattern.Indices[2]);
          break;
        case SubPatternType.ZigZag_ABAB:
          original.GridPath.RemoveAt(pattern.Indices[1]);
          break;
        case SubPatternType.ZigZag_ABBA:
          original.GridPath.RemoveAt(pattern.Indices[3]);
          original.GridPath.RemoveAt(pattern.Indices[2]);
          break;
        case SubPatternType.ZigZag_ABBS:
          original.GridPath.RemoveAt(pattern.Indices[3]);
          original.GridPath.RemoveAt(pattern.Indices[2]);
          break;
        case SubPatternType.ZigZag_ABS:
          original.GridPath.RemoveAt(pattern.Indices[1]);
          break;
        case SubPatternType.ZigZag_A45BS:
          original.GridPath.RemoveAt(pattern.Indices[2]);
          break;
        case SubPatternType.ZigZag_AB45S:
          original.GridPath.RemoveAt(pattern.Indices[1]);
          break;
        case SubPatternType.ZigZag_SASBS:
          original.GridPath.RemoveAt(pattern.Indices[4]);
          original.GridPath.RemoveAt(pattern.Indices[2]);
          break;
        case SubPatternType.ZigZag_SA120PlusS:
          original.GridPath.RemoveAt(pattern.Indices[2]);
          break;
        default:
          // Types not handled above, such as the stretch kinds, are not valid here and raise an
          // exception.
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Returns the first window, from startIndex onward, that GetPattern classifies as a real
    /// zigzag; both null and None windows are skipped.
    /// </summary>
    private RouteSubPattern FirstValidPattern(List<Int2> path, int startIndex = 0)
    {
      for (var i = startIndex; i < path.Count; i++)
      {
        var pattern = GetPattern(path, i);
        if (pattern == null || pattern.Type == SubPatternType.None) continue;
        {
          return pattern;
        }
      }

      return null;
    }

    /// <summary>
    /// Classifies the window of 4 to 7 grid indices starting at startIndex. It records segment
    /// vectors and lengths, the rounded absolute turn angle at each interior point, and whether
    /// each turn has the same rotation sense as the first. It then tries the templates from longest
    /// to shortest, and the first match sets Type.
    /// </summary>
    private RouteSubPattern GetPattern(List<Int2> path, int startIndex)
    {
      int minPatternLength = 4;
      int maxPatternLength = 7;
      int availableLength = path.Count - startIndex;

      // Fewer than four remaining indices cannot hold any template, so the tail of the path is
      // never classified.
      if (availableLength < minPatternLength) return null;
      int subLength = availableLength > maxPatternLength ? maxPatternLength : availableLength;

      RouteSubPattern output = new RouteSubPattern()
      {
        Type = SubPatternType.None,
        Indices = Enumerable.Range(startIndex, subLength).ToList(),
        Points = path.Skip(startIndex).Take(subLength).ToList(),
      };

      var maxTurnIndex = subLength - 1;
      output.Segments = new List<Vector2D>();
      output.Lengths = new List<double>();
      output.Turns = new List<bool?>();
      output.Angles = new List<int>();

      // Holds the rotation sense of the turn at the first interior point. If that point is
      // straight it stays false, and later turns then count as matching only when their signed
      // angle is not positive.
      var initialTurn = false;

      var prevDir = default(Vector2D);

      // Turns[k] and Angles[k] describe interior point k+1; Segments[k] and Lengths[k] describe
      // the step from point k to k+1.
      for (int i = 0; i < output.Points.Count - 1; i++)
      {
        Vector2D dir = output.Points[i + 1].ToPoint2D() - output.Points[i].ToPoint2D();
        output.Segments.Add(dir);
        output.Lengths.Add(dir.Length);

        if (i > 0)
        {
          var signedAngleDegrees = prevDir.SignedAngleTo(dir, false, true).Degrees;
          // A straight point is recorded as angle 0 and a null turn, and it does not change
          // prevDir's meaning because the direction is unchanged.
          if (signedAngleDegrees.AlmostEqual(0, 0.01))
          {
            output.Angles.Add(0);
            output.Turns.Add(null);
            continue;
          }

          // Folds the signed angle into −180..180, e.g. 270 becomes −90 and −200 becomes 160,
          // before the absolute value is rounded to whole degrees.
          signedAngleDegrees = signedAngleDegrees > 180
            ? signedAngleDegrees - 360
            : signedAngleDegrees < -180
              ? signedAngleDegrees + 360
              : signedAngleDegrees;

          var angle = Abs((int) Round(signedAngleDegrees));
          output.Angles.Add(angle);
          bool towardsFirstPattern = signedAngleDegrees > 0;
          if (i == 1) initialTurn = towardsFirstPattern;

          // True when this turn rotates the same way as the first turn. Because initialTurn comes
          // from Turns[0] itself, Turns[0] is true whenever the first interior point is a turn.
          bool turnMatchesFirst = towardsFirstPattern && initialTurn || !towardsFirstPattern && !initialTurn;
          output.Turns.Add(turnMatchesFirst);
        }

        prevDir = dir;
      }

      // Upper bound for a step of about one cell, including a diagonal one, which is used to tell
      // short detour steps from long runs.
      double gridMaxDist = Sqrt(2); //(max length of pattern using diagonal)
      var patternMaxLength = output.GetCellSize() * (gridMaxDist + .001);

      // Straight, a turn sharper than 120 degrees, then straight. This is checked before the
      // requirement that the first point is a turn, so a window that starts straight can match
      // only this template or the seven-point one below.
      if (subLength >= 5 && output.Type == SubPatternType.None)
      {
        var conditionA = output.TurnNull(0);
        var conditionB = output.TurnTrue(1);
        var conditionC = output.TurnNull(2);
        var conditionD = output.Angles[1] > 120;
        if (conditionA && conditionB && conditionC && conditionD)
        {
          output.Type = SubPatternType.ZigZag_SA120PlusS;
          return output;
        }
      }

      // Seven-point template for two offset kinks separated by a straight stretch, with 90-degree
      // turns required at Turns indices 1 and 3.
      if (subLength >= 7 && output.Type == SubPatternType.None)
      {
        bool turnMatch1 = output.TurnTrue(0) && output.TurnFalse(1) && output.TurnNull(2) && output.TurnTrue(3);
        bool turnMatch2 = (output.TurnNull(0) || (output.TurnTrue(0) && output.Angles[0] == 45)) &&
                          (output.TurnTrue(1) && output.TurnNull(2)) && output.TurnFalse(3);
        bool turnMatch3 = ((output.TurnTrue(0) || output.TurnNull(0)) &&
                           (output.TurnNull(4) || output.TurnNull(4) || output.TurnTrue(4) ||
                            output.TurnFalse(4) && output.Angles[4] == 45));
        bool turnMatch4 = output.TurnFalse(0) &&
                          (output.TurnNull(4) || output.TurnFalse(4) || output.TurnTrue(4) && output.Angles[4] == 45);

        bool mustHaveMatchD = output.MustHave90AngleAt(1, 3);

        if (((turnMatch1 || turnMatch2)
             && (turnMatch3 || turnMatch4)) && mustHaveMatchD)
        {
          output.Type = SubPatternType.ZigZag_SASBS;
          return output;
        }
      }

      // Every remaining template starts with a turn, so a straight first interior point ends
      // classification with null.
      if (!output.TurnTrue(0)) return null;

      // Six- and seven-point templates are tried only when the middle segments are short, i.e.
      // their summed length stays under the bound derived from patternMaxLength and the window
      // size.
      if (subLength > 5 && output.Type == SubPatternType.None &&
          output.Lengths.Skip(1).Take(3).Sum() < patternMaxLength * maxTurnIndex - 2)
      {
        // The detour must be followed by a long segment or a straight point, so a cell that starts
        // the next legitimate bend is not mistaken for part of the zigzag. A window of exactly six
        // points has no following context, so it is accepted.
        var eValid = (output.Lengths[4] > patternMaxLength || (output.Turns.Count > 4 && output.TurnNull(4)));

        if (subLength == 6)
        {
          eValid = true;
        }

        if (output.TurnTrue(0) && output.TurnTrue(1) && output.TurnFalse(2) && output.TurnTrue(3) &&
            output.MustHave90AngleAt(2))
        {
          output.Type = SubPatternType.ZigZag_AABA;
        }
        else if (
          output.TurnTrue(0) && output.TurnTrue(1) && output.TurnFalse(2) && output.TurnFalse(3) && eValid &&
          output.First4AnglesAre90Degrees(0))
        {
          output.Type = SubPatternType.ZigZag_AABBS;
        }
        else if (output.TurnTrue(0) && output.TurnFalse(1) && output.TurnFalse(2) && output.TurnTrue(3) &&
                 output.MustHave90AngleAt(1, 2))
        {
          output.Type = SubPatternType.ZigZag_ABBA;
        }
        else if (output.TurnTrue(0) && output.TurnFalse(1) && output.TurnTrue(2) && output.TurnFalse(3) &&
                 output.MustHave90AngleAt(0) && output.Lengths[0].AlmostEqual(output.Lengths[1], 0.01))
        {
          output.Type = SubPatternType.ZigZag_ABAB;
        }
      }

      // Five-point templates use the same short-middle test with one fewer segment, and dValid
      // plays the role of eValid for the segment after the detour.
      if (subLength > 4 && output.Type == SubPatternType.None &&
          output.Lengths.Skip(1).Take(2).Sum() < patternMaxLength * maxTurnIndex - 3)
      {
        var dValid = (output.Lengths[3] > patternMaxLength ||
                      (output.Turns.Count > 3 && output.TurnNull(3)));

        if (subLength == 5)
        {
          dValid = true;
        }

        if (output.TurnTrue(0) && output.TurnFalse(1) && output.TurnFalse(2) && dValid &&
            output.First4AnglesAre90Degrees(0, 3))
        {
          output.Type = SubPatternType.ZigZag_ABBS;
        }
        else if (output.TurnTrue(0) && output.TurnTrue(1) && output.TurnFalse(2) &&
                 dValid && output.MustHave90AngleAt(0, 1))
        {
          output.Type = SubPatternType.ZigZag_A90A90BS;
        }
        else if (output.TurnTrue(0) && output.TurnTrue(1) && output.TurnFalse(2) &&
                 dValid && output.MustHave90AngleAt(2))
        {
          output.Type = SubPatternType.ZigZag_AAB90S;
        }
        else if (output.TurnTrue(0) && output.TurnFalse(1) && output.TurnTrue(2) &&
                 output.MustHave90AngleAt(1))
        {
          output.Type = SubPatternType.ZigZag_ABA;
        }
      }

      // Four-point templates catch single-cell jogs, including the 45-degree variants. The short
      // second segment is required before any of them is tested.
      if (output.Type == SubPatternType.None)
      {
        if (output.Lengths[1] < patternMaxLength)
        {
          // With exactly four points there is no following segment to check; longer windows need a
          // long third segment or a straight third point.
          var dValid = subLength == 4 || (subLength > 4 &&
                                          (output.Lengths[2] > patternMaxLength ||
                                           (output.Turns.Count > 2 && output.TurnNull(2))));
          if (output.TurnTrue(0) && output.TurnFalse(1) &&
              dValid && output.MustHave90AngleAt(0) && output.Angles[1] == 45 &&
              output.Lengths[0].AlmostEqual(output.Lengths[1], 0.01))
          {
            output.Type = SubPatternType.ZigZag_AB45S;
          }
          else if (output.TurnTrue(0) && output.TurnFalse(1) &&
                   dValid &&
                   output.Angles[0] == 45 &&
                   output.MustHave90AngleAt(1) &&
                   output.Lengths[1].AlmostEqual(output.Lengths[2], 0.01))
          {
            output.Type = SubPatternType.ZigZag_A45BS;
          }
          else if (output.TurnTrue(0) && output.TurnFalse(1) &&
                   dValid &&
                   output.MustHave90AngleAt(0, 1) && output.Lengths[0].AlmostEqual(output.Lengths[1], 0.01))
          {
            output.Type = SubPatternType.ZigZag_ABS;
          }
        }
      }

      // Returned with Type None when nothing matched; FirstValidPattern skips such windows.
      return output;
    }

    /// <summary>
    /// Treats room edges and obstacle edges alike as walls, then cleans each route in a fixed
    /// order: deduplicate, record end directions, stretch toward walls, remove reversals, undo end
    /// flips, deduplicate again, and untangle crossings. A missing result or grid is a no-op.
    /// </summary>
    public void FixWallDistancesUsingPatterns(BranchAndBoundRouteParameters parameters,
      BranchAndBoundRouterResult result)
    {
      if (result?.Grid == null)
        return;

      var walls = parameters.Room.Area.Edges.ToList();
      parameters.Obstacles.ForEach(o =>
      {
        walls.AddRange(o.Polygon2D.Edges);
      });

      for (var j = 0; j < result.Routes.Count; j++)
      {
        var gridRoute = result.GridRoutes[j];
        RemoveDuplicatePoints(gridRoute);
        // Directions are captured before any moves so that FixStart/EndPointTurnIssue can detect
        // an end segment that the edits have reversed.
        var initialStartDir = GetStartDir(gridRoute);
        var initialEndDir = GetEndDir(gridRoute);
        StretchRowPattern(gridRoute, result.Grid, walls, parameters.DistanceFromWall);
        // Stretching can leave cells that double back on themselves; this sweep removes them over
        // the whole path with a 10-degree tolerance.
        RemoveCellsCausing180DegreeTurnsFromRange(gridRoute, 0, gridRoute.GridPath.Count - 1);
        FixStartPointTurnIssue(gridRoute, initialStartDir);
        FixEndPointTurnIssue(gridRoute, initialEndDir);
        RemoveDuplicatePoints(gridRoute);
        // Crossing removal runs last, on the deduplicated path, because earlier moves are what
        // create the small self-intersections.
        FixPathCrossings(gridRoute);
      }

      result.GridRoutes = result.GridRoutes;
    }

    /// <summary>
    /// Runs the stretch search twice over the same path. The first pass allows straight-run
    /// (Stretch_S) patterns; the second allows only turn patterns. Each found pattern is applied
    /// immediately.
    /// </summary>
    private void StretchRowPattern(GridRoute2DPathWithCost original, TravelingSalesManGrid2D grid,
      List<LineSegment2D> walls, double distanceFromWall)
    {
      var cellSize = grid.CellSize;

      // lastPath is the same list as original.GridPath, so each search sees cells that
      // StretchPattern has already moved or removed.
      var lastPath = original.GridPath;

      for (int k = 0; k < 2; k++)
      {
        bool includeStraightPatterns = k == 0;
        // Before the second pass, each cell's box is refreshed from its moved point.
        if (k > 0) original.GridPath.ForEach(p => p.UpdateCellBox());
        RouteSubPattern pattern = null;
        bool foundValid;
        do
        {
          // Scanning resumes one index before the last index of the previous pattern, so a pattern
          // can share its first cell with the end of the previous one.
          var startIndex = pattern != null ? pattern.Indices[pattern.Indices.Count - 1] - 1 : 0;

          pattern = FirstValidStretchPattern(walls, lastPath, distanceFromWall, startIndex, pattern,
            includeStraightPatterns);
          foundValid = pattern != null;
          if (foundValid)
            StretchPattern(original, pattern, distanceFromWall);
        } while (foundValid);
      }
    }


    /// <summary>
    /// Returns the first non-null stretch pattern from startIndex, passing the previous pattern
    /// along so that GetStretchPattern can avoid re-stretching a run that starts where an AA
    /// pattern ended.
    /// </summary>
    private RouteSubPattern FirstValidStretchPattern(List<LineSegment2D> walls, List<GridCell> path,
      double distanceFromWall, int startIndex = 0, RouteSubPattern previousPattern = null,
      bool includeStraightPatterns = true)
    {
      for (var i = startIndex; i < path.Count; i++)
      {
        var pattern = GetStretchPattern(walls, path, distanceFromWall, i, previousPattern, includeStraightPatterns);
        if (pattern != null)
          return pattern;
      }

      return null;
    }

    /// <summary>
    /// Builds a stretch candidate at startIndex. A straight start grows into a run over the rest of
    /// the path until the direction changes, and the run is checked against the nearest parallel
    /// wall to get a target distance for each cell (Stretch_S). A 4-point U-shaped bump is instead
    /// measured toward the wall ahead (Stretch_AA or Stretch_AA_Mid). A window that matches neither
    /// can come back non-null with type None.
    /// </summary>
    private RouteSubPattern GetStretchPattern(List<LineSegment2D> walls, List<GridCell> gridCellPath,
      double distanceFromWall, int startIndex, RouteSubPattern previousPattern = null,
      bool includeStraightPatterns = true)
    {
      var path = gridCellPath.ConvertAll(p => p.Index);
      int minPatternLength = 3;
      int maxPatternLength = 4;
      int availableLength = path.Count - startIndex;

      if (availableLength < minPatternLength) return null;
      int subLength = availableLength > maxPatternLength ? maxPatternLength : availableLength;

      RouteSubPattern output = new RouteSubPattern()
      {
        Type = SubPatternType.None,
        Indices = Enumerable.Range(startIndex, subLength).ToList(),
      };

      var gridCellSubList = gridCellPath.Skip(startIndex).Take(subLength).ToList();
      output.Points = path.Skip(startIndex).Take(subLength).ToList();



      var maxTurnIndex = subLength - 1;
      output.Segments = new List<Vector2D>();
      output.Lengths = new List<double>();
      output.Turns = new List<bool?>();
      output.Angles = new List<int>();
      output.DirectionsToWall = new List<Vector2D>();

      var initialTurn = false;

      var buildingStretchPattern = false;

      var prevDir = default(Vector2D);

      // While a run is being built, the loop runs one step past the last segment so that a run
      // reaching the path end is finalised with dir equal to prevDir.
      for (int i = 0; i < output.Points.Count - 1 || (buildingStretchPattern && i < output.Points.Count); i++)
      {
        // Defaults to the previous direction, so the extra final step measures a zero angle.
        Vector2D dir = prevDir;

        if (i < output.Points.Count - 1)
        {
          dir = output.Points[i + 1].ToPoint2D() - output.Points[i].ToPoint2D();
          output.Segments.Add(dir);
          output.Lengths.Add(dir.Length);
        }

        if (i > 0)
        {
          var signedAngle = prevDir.SignedAngleTo(dir, false, true);
          var signedAngleDegrees = signedAngle.Degrees;

          var sameDirAsBefore = signedAngleDegrees.AlmostEqual(0, 0.01);
          if (buildingStretchPattern)
          {
            // Straight continuation keeps extending the run, except at the last two positions,
            // where finalisation is forced.
            if (sameDirAsBefore && i < output.Points.Count - 2)
            {
              continue;
            }


            if (!sameDirAsBefore)
            {
              // The direction changed at point i, so the run ends at that corner; later cells are
              // dropped from both the cell list and the index points.
              gridCellSubList.RemoveRange(i + 1, gridCellSubList.Count - (i + 1));
              output.Points.RemoveRange(i + 1, output.Points.Count - (i + 1));
            }

            // Indices, Segments and Angles are trimmed to match the shortened point list.
            output.Indices = output.Indices.Take(output.Points.Count).ToList();
            output.Segments = output.Segments.Take(output.Points.Count - 1).ToList();
            output.Angles = output.Angles.Take(output.Points.Count - 2).ToList();

            // A run that starts exactly at the third index of the previous AA pattern is returned
            // as None unless it reaches the path end, so the bump's own cells are not dragged
            // sideways again.
            if (previousPattern != null)
            {
              if ((previousPattern.Type == SubPatternType.Stretch_AA ||
                   previousPattern.Type == SubPatternType.Stretch_AA_Mid))
              {
                if (previousPattern.Indices[2] == output.Indices[0])
                {
                  if (output.Indices[output.Indices.Count - 1] != gridCellPath.Count - 1)
                  {
                    output.Type = SubPatternType.None;
                    return output;
                  }
                }
              }
            }

            // When the run starts after index 0 and stops before the path end, a bump beginning at
            // the run's second-to-last point is tried first. If it is an AA pattern whose first
            // corner is the run's last point, it is returned instead of the run.
            if ((gridCellPath.Count - i + 1 >= 4) &&
                startIndex > 0 &&
                output.Indices[output.Indices.Count - 1] < gridCellPath.Count - 1)
            {
              var aaMid =
                GetStretchPattern(walls, gridCellPath, distanceFromWall, startIndex + (i - 1), output);

              if (aaMid != null)
              {
                if (aaMid.Type == SubPatternType.Stretch_AA ||
                    aaMid.Type == SubPatternType.Stretch_AA_Mid)
                {
                  if (Equals(aaMid.Points[1], output.Points.Last()))
                    return aaMid;
                }
              }
            }

            // The run's chord from first to last cell gives its direction and a midpoint for
            // measuring the wall distance.
            var lastPoint = gridCellSubList.Last().Point.Value;
            var dist = lastPoint - gridCellSubList.First().Point.Value;
            var len = dist.Length;
            var firstPoint = gridCellSubList.First().Point.Value;
            var midGridPathPoint = firstPoint + dist / 2;

            dist /= len; //normalize

            // A run is stretched only if its ends lie within 1.5 of the largest cell size plus the
            // wall distance from a parallel wall. Example: cell 0.2 and wall distance 0.1 give
            // 0.4.
            var dToWallLimit = (gridCellSubList.Max(p => p.CellSize) * 1.5) + distanceFromWall;

            // Measures the nearest parallel wall, within 3 degrees, from the middle, the start and
            // the end of the run.
            GetClosestParallel(walls, dist, midGridPathPoint, out var closestPointMid, out var distToWallMid,
              out var closestWallMid, 3); //it's not cell so we need the intersections with bordering walls
            GetClosestParallel(walls, dist, gridCellSubList[0].Point.Value, out var closestPointSt, out var distToWallSt,
              out var closestWallSt, 3); //it's not cell so we need the intersections with bordering walls
            GetClosestParallel(walls, dist, gridCellSubList[gridCellSubList.Count - 1].Point.Value,
              out var closestPointEn, out var distToWallEn, out var closestWallEn, 3);
            //it's not cell so we need the intersections with bordering walls

            if (distToWallSt > dToWallLimit)
            {
              output.Type = SubPatternType.None;
              return output;
            }

            // If the start or end point is more than 0.1 closer to a wall than the midpoint, that
            // end becomes the reference, so the nearest wall along the run governs the move.
            if (distToWallSt + 0.1 < distToWallMid)
            {
              midGridPathPoint = gridCellSubList[0].Point.Value;
              closestPointMid = closestPointSt;
              distToWallMid = distToWallSt;
              closestWallMid = closestWallSt;
            }

            if (distToWallEn > dToWallLimit)
            {
              output.Type = SubPatternType.None;
              return output;
            }

            if (distToWallEn + 0.1 < distToWallMid)
            {
              midGridPathPoint = gridCellSubList[gridCellSubList.Count - 1].Point.Value;
              closestPointMid = closestPointEn;
              distToWallMid = distToWallEn;
              closestWallMid = closestWallEn;
            }

            // No parallel wall was found, so the run cannot be stretched.
            if (closestPointMid == null || !closestWallMid.HasValue || double.IsInfinity(distToWallMid))
            {
              output.Type = SubPatternType.None;
              return output;
            }

            //now to avoid inaccuracies, just extend the line (wall border) in both ways
            var bDelta = closestWallMid.Value.EndPoint - closestWallMid.Value.StartPoint;
            // The chosen wall is extended 10000 units each way, so every cell of the run projects
            // onto it even where the run overhangs the wall's ends.
            bDelta /= bDelta.Length;

            var interSeg = new LineSegment2D(
              closestWallMid.Value.StartPoint - (bDelta * 10000),
              closestWallMid.Value.EndPoint + (bDelta * 10000)
            );

            // Unit vector from the reference point toward the wall; it is stored for every point
            // as the sideways move direction.
            var wallOverlapDir = (closestPointMid.Value - midGridPathPoint);

            if (wallOverlapDir.Length == 0)
            {
              output.Type = SubPatternType.None;
              return output;
            }

            wallOverlapDir /= wallOverlapDir.Length;

            foreach (var i1 in output.Points)
            {
              output.DirectionsToWall.Add(wallOverlapDir);
            }

            // Dot product of the run direction and the wall direction. It is near zero for a run
            // parallel to the wall, so the per-cell correction below is then negligible.
            var midOverlapToTargetDist = (dist.DotProduct(wallOverlapDir));


            output.DistancesToWall = new List<double>();

            var lens = new List<double>();
            for (int i1 = 0; i1 < gridCellSubList.Count - 1; i1++)
            {
              var currLen = (gridCellSubList[i1 + 1].Point.Value - gridCellSubList[i1].Point.Value).Length;
              lens.Add(currLen);
            }

            // Each cell is measured against the single extended wall only, so all cells of the run
            // are offset relative to the same line.
            var wallsListAux = new List<LineSegment2D> {interSeg};
            for (var i1 = 0; i1 < gridCellSubList.Count; i1++)
            {
              var gc = gridCellSubList[i1];
              var gcPoint = gc.Point.Value;

              GetClosestParallel(wallsListAux, dist, gcPoint, out var target, out var currDistToWall,
                out var targetWall);

              // The offset is centred on the middle cell. Example: with 5 cells, cells 0 to 4 get
              // multipliers −2 to +2 of midOverlapToTargetDist.
              var gccountAdd = i1 - gridCellSubList.Count / 2;
              var currTargetDist = currDistToWall + (gccountAdd * (midOverlapToTargetDist));

              var wallDist = distanceFromWall + (gridCellPath[i1].CellSize * 1.499);

              // A cell farther than the wall distance plus about 1.5 cells from the wall rejects
              // the whole run.
              if (Abs(currTargetDist) > wallDist)
              {
                output.Type = SubPatternType.None;
                return output;
              }

              var vecA = target.Value - gcPoint;

              if (vecA.Length == 0)
              {
                output.Type = SubPatternType.None;
                return output;
              }

              vecA /= vecA.Length;

              // The point the cell would move to so that it ends DistanceFromWall from the wall.
              var positivePositionTo = gcPoint + (vecA * (currTargetDist - distanceFromWall)); //the pipe center point

              // The run's own cells and their immediate neighbours are excluded from the
              // pipe-collision test, since those segments move with it.
              var ignoreIndices = new List<int>
              {
                output.Indices[0] - 1,
                output.Indices[output.Indices.Count - 1] + 1
              };
              ignoreIndices.AddRange(output.Indices);
              // If moving a cell would cross another part of the same route, the run is rejected.
              // No test is made when the cell is already exactly at the wall distance.
              if (target != null && currTargetDist != distanceFromWall &&
                  DoesMoveIntersectWithOtherPipe(gridCellPath, new Line2D(gcPoint, positivePositionTo),
                    ignoreIndices, out var _, 1.99, false))
              {
                output.Type = SubPatternType.None;
                return output;
              }

              // DistancesToWall holds one entry per run point and is later reduced by
              // DistanceFromWall to give the sideways shift.
              output.DistancesToWall.Add(currTargetDist);
            }

            return output;
          }

          if (sameDirAsBefore)
          {
            // A straight second point starts a Stretch_S run only in the first pass, and the cell
            // and point lists are widened to the rest of the path so the run can grow.
            if (i == 1)
            {
              if (includeStraightPatterns)
              {
                buildingStretchPattern = true;
                output.Type = SubPatternType.Stretch_S;
                gridCellSubList = gridCellPath.Skip(startIndex).ToList();
                output.Points = path.Skip(startIndex).ToList();
                output.Indices = Enumerable.Range(startIndex, output.Points.Count).ToList();
              }
              else
              {
                return null;
              }
            }
            else
            {
              // Outside a run, a straight point is tolerated only from the fourth point on;
              // earlier it rules out the window.
              if (i < 3)
              {
                return null;
              }

              output.Turns.Add(null);
            }

            continue;
          }

          signedAngleDegrees = signedAngleDegrees > 180
            ? signedAngleDegrees - 360
            : signedAngleDegrees < -180
              ? signedAngleDegrees + 360
              : signedAngleDegrees;

          var angle = Abs((int) Round(signedAngleDegrees));
          output.Angles.Add(angle);
          bool towardsFirstPattern = signedAngleDegrees > 0;
          if (i == 1) initialTurn = towardsFirstPattern;
          bool turnMatchesFirst = towardsFirstPattern && initialTurn || !towardsFirstPattern && !initialTurn;
          output.Turns.Add(turnMatchesFirst);
        }

        prevDir = dir;
      }

      double gridMaxDist = Sqrt(2); //(max length of pattern using diagonal)
      var patternMaxLength = output.GetCellSize() * (gridMaxDist + .001);

      // Requires at least one turn, with Turns[0] matching the first turn's sense.
      if (output.Turns.Count == 0 || !output.TurnTrue(0)) return null;

      //regular Zig Zags, small waves
      if (output.Type == SubPatternType.None && output.Segments.Count == 3 &&
               output.Lengths[1] < patternMaxLength
          &&
          output.TurnTrue(0) && output.TurnTrue(1) && output.MustHave90AngleAt(0, 1)
      )
      {
        // p1 and p2 are the two corners of a U-shaped bump whose bottom is the short middle
        // segment and whose sides turn the same way.
        var p1 = gridCellSubList[1].Point.Value;
        var p2 = gridCellSubList[2].Point.Value;
        // Corner spacing measured between cell midpoints; it is used as the cell step for the
        // limits below.
        var dist = (gridCellSubList[2].GetMidPoint() - gridCellSubList[1].GetMidPoint()).Length;

        // The bump may travel up to ten cell steps plus the wall distance toward a wall.
        var distToWallLimit = dist * 10 + distanceFromWall;
        var midPoint = new Point2D((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
        var direction = output.Segments[1];
        // Walls parallel to the bump's bottom within 80 degrees qualify, so walls far from
        // parallel are also considered.
        GetClosestParallel(walls, direction,
          midPoint, out var closestPoint, out var distToWall,
          out var b, 80); //it's not cell so we need the intersections with bordering walls

        // No wall within reach: DistancesToWall equal to DistanceFromWall make StretchPattern move
        // the corners by zero.
        if (distToWall > distToWallLimit || !closestPoint.HasValue)
        {
          output.DistancesToWall = new List<double> {0, distanceFromWall, distanceFromWall, 0};
          output.Type = SubPatternType.Stretch_AA_Mid;
          return output;
        }

        // The bump is pushed along its first side, i.e. further in the direction it already
        // protrudes.
        var dir = output.Segments[0];
        dir /= dir.Length;
        var wallOverlapDir = dir;

        foreach (var i1 in output.Points)
        {
          output.DirectionsToWall.Add(wallOverlapDir);
        }

        // Probe from just behind the bump's midpoint out to the reach limit, to find other pipe
        // runs in the way.
        Line2D ovl = new Line2D(
          new Point2D(midPoint.X - (dir.X * 0.1), midPoint.Y - (dir.Y * 0.1)),
          new Point2D(midPoint.X + (dir.X * (0.1 + distToWallLimit)),
            midPoint.Y + (dir.Y * (0.1 + distToWallLimit))));

        if (DoesMoveIntersectWithOtherPipe(
              gridCellPath,
              ovl,
              output.Indices,
              out var intersectionMid, 2.01) && intersectionMid.HasValue)
        {
          Point2D? closestOnPipe = null;
          // Distance to the blocking pipe minus one cell step plus the wall distance. If this is
          // nearer than the wall, it caps the move so one cell of spacing remains.
          var extraWidthMid = midPoint.GetDistance(intersectionMid.Value, ref closestOnPipe) - dist +
                              distanceFromWall;
          if (extraWidthMid < distToWall)
            distToWall = extraWidthMid;

          // If the capped distance is still beyond reach, the corners are moved by exactly one
          // cell step.
          if (Abs(distToWall) > distToWallLimit || !closestPoint.HasValue)
          {
            output.DistancesToWall = new List<double> {0, dist + distanceFromWall, dist + distanceFromWall, 0};
            output.Type = SubPatternType.Stretch_AA_Mid;
            return output;
          }
        }

        // Each corner is probed along the push direction up to the candidate distance, starting
        // 0.1 behind, to check that neither crosses a wall.
        if (distToWall > 0)
        {
          dir = output.Segments[0] / output.Segments[0].Length;
          var subA = new Line2D(
            new Point2D(p1.X - (dir.X * 0.1), p1.Y - (dir.Y * 0.1)),
            new Point2D(p1.X + (dir.X * distToWall) + dir.X * (0.1), p1.Y + (dir.Y * distToWall) + dir.Y * (0.1))
          );

          var subB = new Line2D(
            new Point2D(p2.X - (dir.X * 0.1), p2.Y - (dir.Y * 0.1)),
            new Point2D(p2.X + (dir.X * (0.1 + distToWall)), p2.Y + (dir.Y * (0.1 + distToWall)))
          );

          // The non-short-circuit | runs both wall tests, so interA and interB are both assigned
          // even when the first test succeeds.
          if (DoesMoveIntersectWithWall(walls, subA, out var interA, out var wallA, dist, 1.49) |
              DoesMoveIntersectWithWall(walls, subB, out var interB, out var wallB, dist, 1.49))
          {
            Point2D? commonPoint = null;
            Point2D? otherPoint = null;
            if (interA.HasValue && !interB.HasValue)
            {
              commonPoint = p1;
              otherPoint = interA;
            }
            else if (!interA.HasValue && interB.HasValue)
            {
              commonPoint = p2;
              otherPoint = interB;
            }
            else if ((interA.Value - p1).Length <= (interB.Value - p2).Length)
            {
              commonPoint = p1;
              otherPoint = interA;
            }
            else
            {
              commonPoint = p2;
              otherPoint = interB;
            }


            var otherDist = otherPoint.Value - commonPoint.Value;
            var currDist = otherDist.Length;
            otherDist /= otherDist.Length;
            // If the hit lies opposite the push direction, the distance becomes negative;
            // StretchPattern then moves nothing, because it requires at least DistanceFromWall.
            if ((dir + otherDist).Length < (dir - otherDist).Length)
            {
              currDist *= -1;
            }

            distToWall = currDist;
          }
        }

        // Both corners share the same distance; entries 0 and 3 belong to the fixed outer points.
        output.DistancesToWall = new List<double> {0, distToWall, distToWall, 0};
        output.Type = SubPatternType.Stretch_AA;
      }

      return output;
    }

    /// <summary>
    /// Finds the nearest wall parallel to parallelDir within angleTolerance degrees and returns its
    /// closest point and distance. It returns positive infinity and nulls when no wall qualifies.
    /// </summary>
    private void GetClosestParallel(List<LineSegment2D> walls, Vector2D parallelDir, Point2D point,
      out Point2D? closestPoint, out double distanceToWall, out LineSegment2D? closestWall, double angleTolerance = 3)
    {
      angleTolerance /= 2;
      // Half the angle converted to its tangent is passed as the parallel tolerance. Example: 3
      // degrees gives tan(1.5°) ≈ 0.0262; 80 degrees gives tan(40°) ≈ 0.839.
      double tolerance = Tan(PI * (angleTolerance / 180.0));
      distanceToWall = double.PositiveInfinity;
      closestPoint = null;
      closestWall = null;
      Point2D? closePoint = null;
      foreach (var wall in walls)
      {
        if (wall.Direction.IsParallelTo(parallelDir, tolerance))
        {
          // closePoint is filled by the distance call and copied out only when this wall is the
          // nearest so far.
          var dist = point.GetDistance(wall, ref closePoint);
          if (dist < distanceToWall)
          {
            closestWall = wall;
            closestPoint = closePoint;
            distanceToWall = dist;
          }
        }
      }
    }

    /// <summary>
    /// Checks whether the ray delta, lengthened below, crosses any segment of the path whose
    /// endpoints are not ignored, and returns the crossed segment nearest to the ray's start. Path
    /// segments are lengthened by an amount that grows as the crossing angle gets shallower, so
    /// near misses count.
    /// </summary>
    private bool DoesMoveIntersectWithOtherPipe(List<GridCell> gridCellPath, Line2D delta,
      List<int> ignoreIndices, out LineSegment2D? segment, double segmentLengthMultiplier,
      bool includeStartAndEndExtras = true)
    {
      // Sorts the caller's list in place; callers get it back sorted.
      ignoreIndices.Sort();
      var interSegs = new List<(double dist, Point2D inter, LineSegment2D line)>();
      Point2D? closestOnCell = null;
      for (var i = 0; i < gridCellPath.Count - 1; i++)
      {
        if (ignoreIndices.Contains(i) || ignoreIndices.Contains(i + 1))
        {
          continue;
        }

        var currCell = gridCellPath[i];
        var nextCell = gridCellPath[i + 1];

        // Segments entirely behind the ray's start, i.e. with both endpoints at a negative
        // projection, are ignored.
        var goProceed = delta.Direction.DotProduct(currCell.Point.Value - delta.StartPoint) >= 0;

        if (!goProceed)
        {
          goProceed = delta.Direction.DotProduct(nextCell.Point.Value - delta.StartPoint) >= 0;
          if (!goProceed)
            continue;
        }

        var highestCellSize = Max(nextCell.CellSize, currCell.CellSize);
        var directionNorm = nextCell.Point.Value - currCell.Point.Value;
        var dirNormLength = directionNorm.Length;
        if (directionNorm.Length == 0) continue;
        directionNorm /= directionNorm.Length;
        // The segment direction is flipped when needed so that the angle to the ray is measured on
        // the acute side, between 0 and 90 degrees.
        var angle = delta.Direction.AngleTo(
          ((delta.Direction + directionNorm).Length < (delta.Direction - directionNorm).Length)
            ? directionNorm.Negate()
            : directionNorm);

        // Scale grows as 1/sin(angle). Example: multiplier 2 gives 2 at 90 degrees and 4 at 30
        // degrees; a parallel segment uses 1.
        var subLengthScale =
          angle.Degrees.AlmostEqual(0, .1) ? 1 : segmentLengthMultiplier * (1 / Sin(Math.Abs(angle.Radians)));
        // The ray is lengthened by cos(angle) × scale × its length, so perpendicular crossings add
        // nothing and shallow ones reach further.
        var translate = Cos(Math.Abs(angle.Radians)) * subLengthScale;
        var delta2 = new Line2D(delta.StartPoint, delta.EndPoint + (delta.Direction * translate * delta.Length));

        // Each end of the path segment is extended by this fraction of its length. Example:
        // multiplier 2 at 90 degrees gives (2 − 1) × 0.5 × 2 = 1, one full segment length per end.
        var extraSubSeg = (segmentLengthMultiplier - 1) * 0.5 * subLengthScale;
        var moveStart = -directionNorm * (dirNormLength * extraSubSeg);
        // For the first path segment, with extras enabled, both ends are additionally shifted back
        // along the segment by the larger cell size times the extension fraction.
        var moveEnd = includeStartAndEndExtras && i == 0
          ? -directionNorm * (highestCellSize * extraSubSeg)
          : new Vector2D();

        var offsetStart = moveStart + moveEnd;
        var moveStart2 = directionNorm * (dirNormLength * extraSubSeg);
        var moveEnd2 = includeStartAndEndExtras && i == 0
          ? -directionNorm * (highestCellSize * extraSubSeg)
          : new Vector2D();

        var offsetEnd = moveStart2 + moveEnd2;

        var cell = new LineSegment2D(currCell.Point.Value, nextCell.Point.Value);

        if (cell.Length == 0)
          continue;


        Line2D currLine = new Line2D(cell.StartPoint + offsetStart, cell.EndPoint + offsetEnd);

        // Crossings are found on the infinite lines and then kept only if they lie within both
        // bounded segments to a tolerance of 1 and are not the ray's own start.
        var intersection = currLine.IntersectWith(delta2);
        if (intersection.HasValue)
        {
          if (intersection.Value.Equals(delta2.StartPoint))
            continue;
          if (!delta2.ClosestPointTo(intersection.Value, true).AlmostEqual(intersection.Value, 1))
            continue;
          if (!currLine.ClosestPointTo(intersection.Value, true).AlmostEqual(intersection.Value, 1))
            continue;
          // A reported first or last path segment is lengthened by half its length at its open end
          // before distances are measured.
          if (i == 0)
            cell = new LineSegment2D(cell.StartPoint - directionNorm * (dirNormLength / 2), cell.EndPoint);
          if (i == gridCellPath.Count - 2)
            cell = new LineSegment2D(cell.StartPoint, cell.EndPoint + directionNorm * (dirNormLength / 2));

          var otherDist = delta.StartPoint.GetDistance(cell, ref closestOnCell);
          angle = delta.Direction.AngleTo((cell.EndPoint.MidPoint(cell.StartPoint) - delta.StartPoint));
          // Adds at most 0.01 (at 90 degrees), so among equally distant segments the one more
          // directly ahead is preferred.
          var angleTieBreaker =
            0.01 * (Abs(angle.Degrees) / 90);
          interSegs.Add((otherDist + angleTieBreaker, intersection.Value, cell));
        }
      }

      if (interSegs.Count > 0)
      {
        // Ties on the adjusted distance resolve to the first segment in path order.
        var minDist = interSegs.Min(t => t.dist);
        segment = interSegs.First(t => t.dist == minDist).line;
      }
      else
        segment = null;

      return segment.HasValue;
    }

    /// <summary>
    /// Returns the wall crossed by delta that is nearest to delta's start, together with the
    /// crossing point. Each wall is lengthened at both ends, more so at shallow angles, so
    /// crossings just past a wall's end still count.
    /// </summary>
    private bool DoesMoveIntersectWithWall(List<LineSegment2D> walls, Line2D delta, out Point2D? intersection,
      out LineSegment2D? intersectedWall, double cellSize, double lengthMultiplier = 1.49)
    {
      var interSegs = new List<(double dist, Point2D inter, LineSegment2D line)>();
      Point2D? closePoint = null;
      foreach (var wall in walls)
      {
        intersectedWall = wall;
        var directionNorm = wall.Direction;
        double dirNormLength = directionNorm.Length;
        directionNorm /= directionNorm.Length;

        var angle = delta.Direction.AngleTo(
          ((delta.Direction + directionNorm).Length <
           (delta.Direction - directionNorm).Length)
            ? directionNorm.Negate()
            : directionNorm);

        // Example: multiplier 1.49 at 90 degrees gives a scale of 1.49 and an extension fraction
        // of 0.49 × 0.5 × 1.49 ≈ 0.365; with cell size 0.2, each end grows by 0.01 + 0.073 ≈
        // 0.083.
        var subLengthScale =
          angle.Degrees.AlmostEqual(0, .1) ? 1 : lengthMultiplier * (1 / Sin(Math.Abs(angle.Radians)));

        var extraSubSeg = (lengthMultiplier - 1) * 0.5 * subLengthScale;
        var moveStart = -directionNorm * (0.01 + (cellSize * extraSubSeg));
        var moveEnd = directionNorm * (0.01 + (cellSize * extraSubSeg));
        var wall2 = new Line2D(wall.StartPoint + moveStart, wall.EndPoint + moveEnd);
        intersection = wall2.IntersectWith(delta);
        if (intersection.HasValue)
        {
          // Only crossings lying on both delta and the lengthened wall within 0.001 are accepted.
          if (!delta.ClosestPointTo(intersection.Value, true).AlmostEqual(intersection.Value, 0.001))
            continue;
          if (!wall2.ClosestPointTo(intersection.Value, true).AlmostEqual(intersection.Value, 0.001))
            continue;

          // Candidates are ranked by distance to the original wall, not to the crossing point.
          var otherDist = delta.StartPoint.GetDistance(wall, ref closePoint);
          interSegs.Add((otherDist, intersection.Value, wall));
        }
      }

      if (interSegs.Count > 0)
      {
        var minDist = interSegs.Min(t => t.dist);
        var first = interSegs.First(t => t.dist == minDist);
        intersectedWall = first.line;
        intersection = first.inter;
      }
      else
      {
        intersection = null;
        intersectedWall = null;
      }

      return intersectedWall.HasValue;
    }

    /// <summary>
    /// Moves the cells of a found pattern to their targets, then removes reversals at its two ends
    /// and duplicate points from one before to one after the pattern. A None pattern moves nothing
    /// but still gets this cleanup.
    /// </summary>
    private void StretchPattern(GridRoute2DPathWithCost original, RouteSubPattern pattern, double distanceFromWall)
    {
      var sublist = original.GridPath.GetRange(pattern.Indices[0], pattern.Indices.Count);
      var maxSegment = pattern.Indices.Count - 1;
      var startIdx = pattern.Indices[0];
      var endIdx = pattern.Indices[maxSegment];
      var cs = sublist.Max(p => p.CellSize);
      switch (pattern.Type)
      {
        case SubPatternType.None:
          break;
        case SubPatternType.Stretch_AA:
        case SubPatternType.Stretch_AA_Mid:
          // The two bump corners are pushed along the first segment by their distance minus
          // DistanceFromWall. Example: 0.5 and 0.1 give a 0.4 shift; distances below
          // DistanceFromWall move nothing.
          if (pattern.DistancesToWall[1] >= distanceFromWall)
          {
            var dir = pattern.Segments[0] / pattern.Segments[0].Length;
            original.GridPath[pattern.Indices[1]].Point = original.GridPath[pattern.Indices[1]].Point.Value +
                                                          (dir * (pattern.DistancesToWall[1] - distanceFromWall));
            original.GridPath[pattern.Indices[2]].Point = original.GridPath[pattern.Indices[2]].Point.Value +
                                                          (dir * (pattern.DistancesToWall[2] - distanceFromWall));
          }

          break;
        case SubPatternType.Stretch_S:
          // Unit chord of the run from its first to its last cell; it is used to extend the
          // shifted run line past its ends.
          var rightDir = ((original.GridPath[pattern.Indices[pattern.Indices.Count - 1]].Point.Value -
                           original.GridPath[pattern.Indices[0]].Point.Value));
          rightDir = rightDir / rightDir.Length;
          var start = original.GridPath[startIdx].Point.Value;
          var end = original.GridPath[endIdx].Point.Value;
          var toPatrnCells = cs * 10;
          for (int i = 0; i < pattern.Points.Count; i++)
          {
            var vecA = pattern.Segments[0];
            vecA = vecA / vecA.Length;
            // Perpendicular to the run's first segment; it is flipped below to the side the stored
            // wall directions point to.
            Vector2D vecR = new Vector2D(-vecA.Y, vecA.X);

            var move = new Vector2D();
            foreach (var direction in pattern.DirectionsToWall)
            {
              move += direction;
            }

            // Comparing the lengths of sum plus and minus the perpendicular tells whether they
            // point the same way; if the sum is shorter, they oppose and vecR is negated.
            var len = move + vecR;
            var dToWallVec = len.Length;
            len = move - vecR;
            if (dToWallVec < len.Length)
            {
              vecR *= -1;
            }

            var withScale = 0;
            // The sideways shift for this point: its measured wall distance minus
            // DistanceFromWall.
            var finalD = pattern.DistancesToWall[i] - withScale - distanceFromWall;

            // If the segment entering the run meets it at an angle not near a multiple of 90
            // degrees (within 5), e.g. 45, the first cell goes where the shifted run line meets
            // that incoming line instead of being moved straight sideways. The incoming segment is
            // then only lengthened, not bent.
            if (i == 0 && pattern.Indices[i] > 0)
            {
              var leftDir = (original.GridPath[startIdx].Point.Value - original.GridPath[startIdx - 1].Point.Value);
              leftDir /= leftDir.Length;

              var angle = leftDir.AngleTo(rightDir).Degrees;
              angle = angle > 180 ? angle - 360 :
                angle < -180 ? angle + 360 : angle;

              if (!(angle % 90).AlmostEqual(0, 5))
              {
                // Both lines reach 10 cell sizes past their anchor points, so the intersection
                // must fall within that span to be used.
                var p1 = original.GridPath[startIdx].Point.Value + (vecR * finalD) -
                         (rightDir * toPatrnCells);
                var p2 =
                  original.GridPath[endIdx].Point.Value + (vecR * finalD) +
                  (rightDir * toPatrnCells);
                var l1 = new Line2D(p1, p2);
                var p3 = original.GridPath[startIdx].Point.Value;
                var p3B = p3 + (leftDir * toPatrnCells);
                var p4 = p3 - (leftDir * toPatrnCells);
                var l2 = new Line2D(p4, p3B);

                var intersection = l1.IntersectWith(l2);

                if (intersection.HasValue &&
                    l1.ClosestPointTo(intersection.Value, true).AlmostEqual(intersection.Value, 0.001) &&
                    l2.ClosestPointTo(intersection.Value, true).AlmostEqual(intersection.Value, 0.001))
                {
                  original.GridPath[startIdx].Point = intersection.Value;
                  continue;
                }
              }
            }

            // The same treatment at the run's end, using the outgoing segment; here the shifted
            // line is anchored on cell midpoints.
            if (i == pattern.Points.Count - 1 && pattern.Indices[i] < original.GridPath.Count - 1)
            {
              var rightDir2 = (original.GridPath[endIdx + 1].Point.Value - original.GridPath[endIdx].Point.Value);
              rightDir2 /= rightDir2.Length;

              var angle = rightDir2.AngleTo(rightDir).Degrees;
              angle = angle > 180 ? angle - 360 :
                angle < -180 ? angle + 360 : angle;
              if (!(angle % 90).AlmostEqual(0, 5))
              {
                var p1 = original.GridPath[startIdx].GetMidPoint() + (vecR * finalD) -
                         (rightDir * toPatrnCells);
                var p2 =
                  original.GridPath[endIdx].GetMidPoint() + (vecR * finalD) +
                  (rightDir * toPatrnCells);
                var l1 = new Line2D(p1, p2);
                var p3 = original.GridPath[endIdx].Point.Value;
                var p3B = p3 + (rightDir2 * toPatrnCells);
                var p4 = p3 - (rightDir2 * toPatrnCells);
                var l2 = new Line2D(p4, p3B);

                var intersection = l1.IntersectWith(l2);

                if (intersection.HasValue &&
                    l1.ClosestPointTo(intersection.Value, true).AlmostEqual(intersection.Value, 0.001) &&
                    l2.ClosestPointTo(intersection.Value, true).AlmostEqual(intersection.Value, 0.001))
                {
                  original.GridPath[endIdx].Point = intersection.Value;
                  continue;
                }
              }
            }

            // Default case: the cell is moved sideways by finalD.
            original.GridPath[pattern.Indices[i]].Point =
              original.GridPath[pattern.Indices[i]].Point.Value +
              (vecR * finalD);
          }

          break;
        default:
          throw new ArgumentOutOfRangeException();
      }

      // Moving a run can make its boundary cells fold back; these are removed with the default
      // 30-degree tolerance.
      RemoveCellsCausing180DegreeTurns(original, startIdx);
      RemoveCellsCausing180DegreeTurns(original, endIdx);

      RemoveDuplicatePoints(original, pattern.Indices[0] - 1, pattern.Indices[pattern.Indices.Count - 1] + 1);
    }

    /// <summary>
    /// Walks from lastIndex down to index 0 and removes each cell whose neighbours make it a
    /// near-180-degree turn. Going downward means a removal never shifts cells that are still to be
    /// checked.
    /// </summary>
    private void RemoveCellsCausing180DegreeTurnsFromRange(GridRoute2DPathWithCost original, int firstIndex,
      int lastIndex)
    {
      for (int i = lastIndex; i >= 0; i--)
      {
        RemoveCellsCausing180DegreeTurns(original, i, 10);
      }
    }

    /// <summary>
    /// Removes an interior cell where the path reverses within angleTolerance of 180 degrees, e.g.
    /// a rounded 172 degrees with tolerance 10. The first and last cells are never removed.
    /// </summary>
    private bool RemoveCellsCausing180DegreeTurns(GridRoute2DPathWithCost original, int index,
      double angleTolerance = 30)
    {
      if (index > 0 && index < original.GridPath.Count - 1)
      {
        var dir1 = original.GridPath[index].Point.Value - original.GridPath[index - 1].Point.Value;
        dir1 /= dir1.Length;

        var dir2 = original.GridPath[index + 1].Point.Value - original.GridPath[index].Point.Value;
        dir2 /= dir2.Length;

        // AngleTo gives an unsigned angle, so reversals in either rotation sense count.
        if (Round(Abs(dir1.AngleTo(dir2).Degrees)).AlmostEqual(180, angleTolerance))
        {
          original.GridPath.RemoveAt(index);
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Removes the first of any two consecutive cells closer than 0.01; stepping i back re-checks
    /// the new pair at the same position.
    /// </summary>
    private void RemoveDuplicatePoints(GridRoute2DPathWithCost original)
    {
      for (int i = 0; i < original.GridPath.Count - 1; i++)
      {
        var gI = original.GridPath[i].Point.Value;
        var gII = original.GridPath[i + 1].Point.Value;
        if ((gI - gII).Length.AlmostEqual(0, .01))
        {
          original.GridPath.RemoveAt(i);
          i--;
        }
      }
    }

    /// <summary>
    /// Same as above but limited to pairs starting in startIndex..endIndex, skipping negative
    /// indices so callers can pass one before the pattern start.
    /// </summary>
    private void RemoveDuplicatePoints(GridRoute2DPathWithCost original, int startIndex, int endIndex)
    {
      for (int i = startIndex; i <= endIndex && i < original.GridPath.Count - 1; i++)
      {
        if (i < 0)
          continue;
        var gI = original.GridPath[i].Point.Value;
        var gII = original.GridPath[i + 1].Point.Value;
        if ((gI - gII).Length.AlmostEqual(0, .01))
        {
          original.GridPath.RemoveAt(i);
          i--;
        }
      }
    }

    /// <summary>
    /// Unit direction of the first segment; the path needs at least two cells.
    /// </summary>
    private Vector2D GetStartDir(GridRoute2DPathWithCost gridRoute)
    {
      return GetDir(gridRoute, 0);
    }

    /// <summary>
    /// Unit direction of the last segment.
    /// </summary>
    private Vector2D GetEndDir(GridRoute2DPathWithCost gridRoute)
    {
      return GetDir(gridRoute, gridRoute.GridPath.Count - 2);
    }

    private Vector2D GetDir(GridRoute2DPathWithCost gridRoute, int index)
    {
      var startNorm = gridRoute.GridPath[index + 1].Point.Value - gridRoute.GridPath[index].Point.Value;
      startNorm /= startNorm.Length;
      return startNorm;
    }

    /// <summary>
    /// If the first segment now points opposite to its direction before processing (the sum of the
    /// two unit vectors is near zero), the first cell is dropped so the route leaves its start the
    /// original way.
    /// </summary>
    private void FixStartPointTurnIssue(GridRoute2DPathWithCost gridRoute, Vector2D startDir)
    {
      if ((GetStartDir(gridRoute) + startDir).Length.AlmostEqual(0, .01))
      {
        gridRoute.GridPath.RemoveAt(0);
      }
    }

    /// <summary>
    /// Same check for the last segment, dropping the final cell.
    /// </summary>
    private void FixEndPointTurnIssue(GridRoute2DPathWithCost gridRoute, Vector2D endDir)
    {
      if ((GetEndDir(gridRoute) + endDir).Length.AlmostEqual(0, .01))
      {
        gridRoute.GridPath.RemoveAt(gridRoute.GridPath.Count - 1);
      }
    }

    /// <summary>
    /// Looks for a segment crossing the one two steps ahead, which forms a small loop. When the
    /// crossing lies near an end of both segments, the loop is cut out by moving cell i onto the
    /// crossing and deleting the cells between.
    /// </summary>
    private void FixPathCrossings(GridRoute2DPathWithCost original)
    {
      for (var i = 0; i < original.GridPath.Count - 4; i++)
      {
        var firstP0 = original.GridPath[i].Point.Value;
        var firstP1 = original.GridPath[i + 1].Point.Value;

        var firstDelta = firstP1 - firstP0;
        var firstLen = firstDelta.Length;

        // A zero-length segment removes a cell and re-examines the same i, since decrementing
        // cancels the loop's increment.
        if (firstLen == 0)
        {
          original.GridPath.RemoveAt(i + 1);
          i--;
          continue;
        }

        firstDelta /= firstDelta.Length;

        // The first segment is lengthened by 1% of its length at each end so that touching
        // endpoints still register as crossings.
        Line2D firstSeg = new Line2D(
          firstP0 - (firstDelta * (firstLen / 100)),
          firstP1 + (firstDelta * (firstLen / 100)));

        var secondP0 = original.GridPath[i + 2].Point.Value;
        var secondP1 = original.GridPath[i + 3].Point.Value;

        var secondDelta = secondP1 - secondP0;
        var secondDeltaLen = secondDelta.Length;
        if (secondDeltaLen == 0)
        {
          original.GridPath.RemoveAt(i + 3);
          i--;
          continue;
        }

        secondDelta /= secondDelta.Length;

        // The second segment is lengthened by 1 unit plus 1% at each end, so a loop that stops
        // just short of closing is also caught.
        var secondSeg = new Line2D(secondP0 - (secondDelta * (1 + (secondDeltaLen / 100))),
          secondP1 + (secondDelta * (1 + (secondDeltaLen / 100))));

        // Example: lengths 1, 0.5 and 2 give a reach of 3. The crossing must lie closer than this
        // to at least one end of each segment.
        var maxLoopReach = new List<double> {firstLen, (secondP0 - firstP1).Length, secondDeltaLen}.Max() * 1.5;

        // Parallel lines are skipped; IntersectWith also rejects pairs within 1 degree of
        // parallel.
        if (!firstSeg.IsParallelTo(secondSeg))
        {
          var intersection = firstSeg.IntersectWith(secondSeg, Angle.FromDegrees(1));

          if (intersection.HasValue &&
              firstSeg.ClosestPointTo(intersection.Value, true).AlmostEqual(intersection.Value, 0.001) &&
              secondSeg.ClosestPointTo(intersection.Value, true).AlmostEqual(intersection.Value, 0.001))
          {
            var d1 = (intersection.Value - firstSeg.StartPoint).Length;
            var d2 = (intersection.Value - firstSeg.EndPoint).Length;
            var d3 = (intersection.Value - secondSeg.StartPoint).Length;
            var d4 = (intersection.Value - secondSeg.EndPoint).Length;

            if (d1 >= maxLoopReach && d2 >= maxLoopReach)
              continue;
            if (d3 >= maxLoopReach && d4 >= maxLoopReach)
              continue;

            // Cell i moves to the crossing; an exact duplicate of cell i+3 at i+4 is removed first
            // so no zero-length step remains.
            original.GridPath[i].Point = intersection.Value;
            if (i < original.GridPath.Count - 5)
            {
              if (original.GridPath[i + 4].Point == original.GridPath[i + 3].Point)
                original.GridPath.RemoveAt(i + 3);
            }

            // i+2 is removed before i+1 so that the second removal still targets the original i+1.
            original.GridPath.RemoveAt(i + 2);
            original.GridPath.RemoveAt(i + 1);

            // Moving cell i can make it equal to its predecessor or its new successor; such
            // duplicates are removed.
            if (i >= 1)
            {
              if (original.GridPath[i - 1].Point == original.GridPath[i].Point)
                original.GridPath.RemoveAt(i);
            }

            if (original.GridPath[i].Point == original.GridPath[i + 1].Point)
              original.GridPath.RemoveAt(i + 1);

            // Cutting the loop can leave a reversal nearby, so the reversal sweep runs from i+3
            // down to the start.
            RemoveCellsCausing180DegreeTurnsFromRange(original, i - 2, i + 3);
          }
        }
      }
    }
  }
}
