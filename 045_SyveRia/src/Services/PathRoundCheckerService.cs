/*
 * Decides whether follow-path behaviour applies to a Hamiltonian search path: always when
 * FollowAfterOneRound is off, otherwise only once the path has made a round, with at least four
 * turns and a return next to its first cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using SyveRia.Enums;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.ApertureSpace;
using SyveRia.Models.Geometry;
using MoreLinq.Extensions;

namespace SyveRia.Services
{
    public class PathRoundCheckerService : IPathRoundCheckerService
    {
        private readonly IGridCalculationService _gridCalculationService;
        private readonly ICellService _cellService;

        public PathRoundCheckerService(IGridCalculationService gridCalculationService, ICellService cellService)
        {
            _gridCalculationService = gridCalculationService;
            _cellService = cellService;
        }

        public bool InferUseOfFollowPath(List<Int2> path, List<Int2> neighbors, HamiltonianBbAlgorithmData data)
        {
            if (!data.FollowAfterOneRound)
            {
                return true;
            }
            if ((path?.Count ?? 0) < 5)
            {
                return false;
            }

            // n points give n-1 step directions and n-2 turn values; only real turns, not
            // Direction.None, are counted.
            var turns = path.Pairwise((p1, p2) => _gridCalculationService.GetLastPathSegmentDirection(new List<Int2> { p1, p2 }))
                .Pairwise((dir1, dir2) => _gridCalculationService.GetRelativeTurnDirection(dir1, dir2))
                .Where(turnDir => turnDir != Direction.None)
                .Count();

            // Points from the fifth onward are tested against the first cell, and neighbors only
            // when none of them is near; a 5-point path checks just its last point.
            var comesBackToStart = path.Skip(4).Any(neighbor =>
                _cellService.PointIsNearPoint(neighbor, path.First())) ||
                neighbors.Any(neighbor =>
                    _cellService.PointIsNearPoint(neighbor, path.First()));


            return turns >= 4 && comesBackToStart;
        }
    }
}
