/*
 * Grows bands of cells outward from the external-wall cells of a grid, level by level, and returns
 * each level's cells keyed by level number. Each level takes the non-inner neighbours of the
 * previous level that belong to no earlier level. It keeps only those that look like part of a
 * continuous band. Obstacle and zero-area cells are pruned from the returned sets only after all
 * levels are grown, so they still serve as stepping stones for growth.
 */
using System.Collections.Generic;
using System.Linq;
using SyveRia.Extensions;
using SyveRia.Models.Geometry;
using UnderfloorHeating.Common.Interfaces;

namespace UnderfloorHeating.Common.Services
{
    public class ExtendedExtWallAreaCellCalculator : IExtendedExtWallAreaCellCalculator
    {
        public Dictionary<int, HashSet<Int2>> InferExtendedWallAreaCells(
            TravelingSalesManGrid2D grid, 
            HashSet<Int2> startingExternalWallCells,
            int extendedExternalWallArea)
        {
            var levelCellsMap = new Dictionary<int, HashSet<Int2>>();
            // Zero or negative width yields an empty map; level 0 is never part of the result.
            if (extendedExternalWallArea <= 0)
            {
                return levelCellsMap;
            }

            var levelNeighborCells = new Dictionary<int, HashSet<Int2>>
            {
                [0] = startingExternalWallCells
            };
            // Level 1 always runs, then only levels below the requested width; a width of 3
            // produces levels 1 and 2, and a width of 1 produces level 1.
            for (var level = 1; level == 1 || level < extendedExternalWallArea; level++) // Using do until loop
            {
                var previousLevelCells = levelNeighborCells[level - 1];

                // Collects every cell of earlier levels, including the starting cells, so growth
                // never turns back inward.
                var allPreviousCells = levelNeighborCells.SelectMany(l => l.Value).ToList();

                // Pairs each candidate with the previous-level cell it was reached from. The query
                // is lazy and is evaluated twice below, both times before this level is stored, so
                // both passes see the same earlier levels.
                var neighborsTuple = from previousLevelCell in previousLevelCells
                    from neighbor in grid.GetNeighbors(previousLevelCell)
                        .Except(allPreviousCells)
                        .Except(grid.InnerCells)
                        .ToList()
                    select (previousLevelCell, neighbor);

                var levelNeighborsCells = neighborsTuple
                    .Select(lnTuple => lnTuple.neighbor).ToList();

                var levelCells = neighborsTuple.Where(lnTuple =>
                    {
                        var actualNeighbors =
                            grid.GetNeighbors(lnTuple.neighbor).Except(grid.InnerCells).ToList();
                        // A candidate with at most two non-inner neighbours is kept. Otherwise it
                        // must touch another candidate of this level, or a previous-level cell
                        // other than the one it came from.
                        if (actualNeighbors.Count <= 2)
                        {
                            return true;
                        }

                        // Checking for neighbors which are also relevant
                        if (actualNeighbors.Any(nc => levelNeighborsCells.Contains(nc)))
                        {
                            return true;
                        }
                        if (actualNeighbors.Any(nc => lnTuple.previousLevelCell.Equals(nc) == false && previousLevelCells.Contains(nc)))
                        {
                            return true;
                        }
                        return false;
                    }).Select(lnTuple => lnTuple.neighbor)
                    .ToHashSet();

                // The unfiltered set drives the next level's growth, while only the returned map
                // is pruned below.
                levelNeighborCells[level] = levelCells;
                levelCellsMap[level] = levelCells;
            }

            // Removing obstacle cells and cells without area
            for (var level = 1; level == 1 || level < extendedExternalWallArea; level++)
            {
                levelCellsMap[level] = levelCellsMap[level]
                    .Where(cell => grid.HasObstacle(cell) == false && grid.CellAreas[cell] > 0)
                    .ToHashSet();
            }

            return levelCellsMap;
        }
    }
}
