/*
 * Computes per-cell data on a grid laid over a room. For each grid cell it measures how much of
 * the cell's pipeDistance-sized square lies inside the room polygon. When thicker piping is in use
 * it also grows bands of outer cells inward from external walls, merges square blocks of inner
 * cells into single main cells, and links main and outer cells into 4-neighbor and 8-neighbor
 * lists. CalculateCellAreasAndConnections runs these stages in a fixed order because each stage
 * reads sets filled by an earlier one: the outer bands decide which cells are inner, the inner set
 * decides which blocks merge, and the merge result decides where links point. Polygon clipping
 * goes through ClipperLib on vertices truncated to integers, and the external wall service
 * supplies the starting cells of each wall.
 */
using ClipperLib;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using SyveRia.Enums;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.Common.Services
{
    /// <summary>
    /// Holds no state beyond its injected services, so each call builds its own sets and
    /// dictionaries and repeated calls do not affect one another.
    /// </summary>
    public class CellAreaAndInterConnectionsService : ICellAreaAndInterConnectionsService
    {
        private readonly IWallCellService _wallCellService;
        /// <summary>
        /// Turns external walls into the grid cells along them. Step 1 calls it once per chosen
        /// wall, passing a one-wall list so that each wall's cells can be grown along that wall's
        /// own normal.
        /// </summary>
        private readonly IExternalWallCellService _externalWallCellService;

        public CellAreaAndInterConnectionsService(
            IExternalWallCellService externalWallCellService,
            IWallCellService wallCellService)
        {
            _wallCellService = wallCellService;
            _externalWallCellService = externalWallCellService;
        }

        /// <summary>
        /// Returns the four axis-aligned cells d steps away, with no bounds check, so every caller
        /// filters the result itself. For example, (5,5) with d = 2 gives (3,5), (7,5), (5,3) and
        /// (5,7).
        /// </summary>
        List<Int2> Get4Neighbor(Int2 cell, int d)
        {
            var neighbors = new List<Int2>() {
                new Int2(cell.X - d, cell.Y),
                new Int2(cell.X + d, cell.Y),
                new Int2(cell.X, cell.Y - d),
                new Int2(cell.X, cell.Y + d),
            };
            return neighbors;
        }

        /// <summary>
        /// Unsigned angle in radians from the arccos of the normalized dot product, so it lies in
        /// [0, π] and ignores turn direction. For example, (1,0) against (0,1) and (1,0) against
        /// (0,-1) both give π/2. Callers pass neighbor offsets, which are never zero.
        /// </summary>
        double GetAngle(Vector2D v1, Vector2D v2)
        {
            return Math.Acos((v1.X * v2.X + v1.Y * v2.Y) / (v1.Length * v2.Length));
        }

        /// <summary>
        /// Rotates a 2D vector by an angle in degrees by lifting it to 3D with z = 0, multiplying
        /// it by the Z-axis rotation matrix and dropping z. Rotating (1,0) by 90 gives
        /// approximately (0,1).
        /// </summary>
        Vector2D RotateAroundZ(Vector2D a, double angle)
        {
            var matrix = Matrix3D.RotationAroundZAxis(Angle.FromDegrees(angle));
            var vector = CreateVector.DenseOfArray(new double[] { a.X, a.Y, 0 });
            var vector2 = matrix * vector;
            return new Vector2D(vector2[0], vector2[1]);
        }

        /// <summary>
        /// Returns, in order: the area of every grid cell, the 4-neighbor and 8-neighbor links
        /// keyed by main or outer cell, the inner cell set, the merged block info keyed by main
        /// cell, and coldAreaDistance divided by pipeDistance. tickerAreaRatio is the edge length,
        /// in cells, of the square block merged into one main cell. The bool of each obstacleCells
        /// entry is a per-obstacle flag.
        /// </summary>
        public (Dictionary<Int2, double>, // cell area
            Dictionary<Int2, List<Int2>>, // neighbor Cells (cell, neighbor4)
            Dictionary<Int2, List<Int2>>, // neighbor Cells (cell/main cell, neighbor8)
            HashSet<Int2>, // inner cells
            Dictionary<Int2, InnerAreaCell>, // inner cell info (mainCell, OtherCell)
            int) // coldAreaDistanceIndex
            CalculateCellAreasAndConnections(
                AutoRouterRoom room,
                double pipeDistance,
                List<ExternalWall> externalWalls,
                double coldAreaDistance,
                RoomDimensionData roomDimensionData,
                HashSet<Int2> outsideCells,
                bool thickerPipingInUse,
                List<(Int2, bool)> obstacleCells,
                HashSet<Int2> nearWallCellPts,
                HashSet<Int2> externalWallPts,
                int tickerAreaRatio,
                UserParameters userParameters
                )
        {
            // Obstacle positions only, for quick lookups when zeroing areas and summing blocks;
            // the bool flags are ignored here.
            var obstacleHashSet = new HashSet<Int2>(obstacleCells.Select(oc => oc.Item1));
            // Number of cell layers grown inward from each wall, truncated toward zero. For
            // example, coldAreaDistance 500 with pipeDistance 150 gives 3.
            var coldAreaDistanceIdx = (int)(coldAreaDistance / pipeDistance);
            // Collects the wall cells and the layers grown from them in step 1; it stays empty
            // when thicker piping is off.
            var outerCells = new HashSet<Int2>();
            #region 1) if thick pipe is to use: find the outer cells
            if (thickerPipingInUse)
            {
                // A value of -1 means every external wall is grown; any other value means only the
                // wall at that index.
                var longestWallIdx = -1;

                if (externalWalls.Count > 1)
                {
                    // if output is a gallery shaped room, use only its longest wall
                    if (userParameters.TargetRoutingPattern == RoutingPattern.GALLERY_DOUBLE ||
                        userParameters.TargetRoutingPattern == RoutingPattern.GALLERY_SINGLE)
                    {
                        // Tracks the longest inner-line length seen so far. Because the test is a
                        // strict comparison, the first of several equally long walls wins.
                        double maxArea = float.MinValue;
                        // get the longest wall
                        for (var i = 0; i < externalWalls.Count; i++)
                        {
                            var pt = externalWalls[i].InnerLine.StartPoint;
                            var area = pt.DistanceTo(externalWalls[i].InnerLine.EndPoint);
                            if (area > maxArea)
                            {
                                maxArea = area;
                                longestWallIdx = i;
                            }
                        }
                    }
                }

                for (var i = 0; i < externalWalls.Count; i++)
                {
                    // gallery: only the longest wall is extended, otherwise every wall
                    if (longestWallIdx == -1 || i == longestWallIdx)
                    {
                        // Cells of this single wall only, so the growth below follows this wall's
                        // normal and not a neighboring wall's.
                        var wallCells = _externalWallCellService.GetExternalWallCells(roomDimensionData, pipeDistance, outsideCells, new List<ExternalWall>() { externalWalls[i] });
                        if (wallCells.Count > 0)
                        {
                            // Takes the middle cell in the set's enumeration order as a probe for
                            // the normal's sign; a wall with a single cell uses that cell.
                            var midCell = wallCells.ToList()[wallCells.Count / 2];

                            // A normal to the wall, made by turning its inner-line direction by 90
                            // degrees. At this point its sign may still point away from the room.
                            Vector2D wallDir = RotateAroundZ(externalWalls[i].InnerLine.Direction, 90);
                            // The probe's in-grid, non-outside 4-neighbors, paired with their
                            // offset vectors, used only to decide which way the normal should
                            // point.
                            var wallDirNeighbors = Get4Neighbor(midCell, 1).Where(n =>
                                        n.X >= 0 && n.X < roomDimensionData.Width &&
                                        n.Y >= 0 && n.Y < roomDimensionData.Height &&
                                        !outsideCells.Contains(n)
                                        ).Select(n
                                            => (n, new Vector2D(n.X - midCell.X, n.Y - midCell.Y)))
                                        .ToList();
                            // If no usable neighbor of the probe lies within about 0.52 radians of
                            // the normal, the normal is flipped. For example, a wall along (1,0)
                            // gives the normal (0,1). If the probe's upper neighbor is off-grid or
                            // outside, the remaining offsets sit at π/2 or π, none passes, and the
                            // normal becomes (0,-1).
                            if (wallDirNeighbors.Where(nTuple => GetAngle(nTuple.Item2, wallDir) < 0.5235987912027583).ToList().Count == 0)
                            {
                                wallDir = -wallDir;
                            }

                            // while traversing through cells, check if they are traversable first, depending on their direction to wall direction, since wall cells are considered outer cells, so their neighbors need to be checked, but also cells that are only accesible after those neighboring cells, when thickness is only 1 cell
                            for (var j = 0; j < coldAreaDistanceIdx; j++)
                            {
                                // cells can be outside cells already assigned, eg wall cells, or outer cells of a previous wall 
                                //(in case of complex rooms with parts of different directions sticking out)
                                // get cells adjacent to wall cells that lie in wall direction
                                var directionalNeighbor = new List<Int2>();
                                // Each pass adds the current layer to outerCells and gathers the
                                // next layer. With coldAreaDistanceIdx = 3, the wall cells and the
                                // next two layers become outer cells; the layer gathered in the
                                // last pass is never added. A value of 0 adds nothing, not even
                                // the wall cells. If the normal is beyond the threshold from every
                                // axis, no neighbor matches and growth stops after the wall cells.
                                wallCells.ForEach(elem =>
                                {
                                    if (!outerCells.Contains(elem))
                                    {
                                        outerCells.Add(elem);
                                    }

                                    var neighbors = Get4Neighbor(elem, 1).Where(n =>
                                        n.X >= 0 && n.X < roomDimensionData.Width &&
                                        n.Y >= 0 && n.Y < roomDimensionData.Height &&
                                        !outsideCells.Contains(n)
                                        ).Select(n => (n, new Vector2D(n.X - elem.X, n.Y - elem.Y)));
                                    // Neighbor offsets are unit steps along the axes, which are
                                    // π/2 apart, while the threshold is below half of that. So at
                                    // most one neighbor per cell can pass: the step along the
                                    // normal.
                                    var neighborsThatAreInPreferredDirection = neighbors.Select(nTuple => (nTuple.n, GetAngle(nTuple.Item2, wallDir))).ToList();
                                    directionalNeighbor.AddRange(neighborsThatAreInPreferredDirection.Where(nTuple => nTuple.Item2 < 0.5235987912027583).Select(nTuple => nTuple.Item1));
                                });

                                // Neighbors gathered from adjacent wall cells may repeat; the set
                                // keeps each cell once for the next pass.
                                wallCells = new HashSet<Int2>(directionalNeighbor);
                            }
                        }
                    }
                }
            }
            #endregion

            #region 2) calculate cell area
            var innerCells = new HashSet<Int2>();
            var cellNeighborsFour = new Dictionary<Int2, List<Int2>>();
            var cellNeighborsEight = new Dictionary<Int2, List<Int2>>();
            var cellAreas = new Dictionary<Int2, double>();
            var innerCellInfos = new Dictionary<Int2, InnerAreaCell>();

            // Visits every grid position, including outside cells, so cellAreas gets exactly one
            // entry per cell of the Width × Height grid.
            for (var x = 0; x < roomDimensionData.Width; x++)
            {
                for (var y = 0; y < roomDimensionData.Height; y++)
                {
                    var cell = (x, y);

                    // Outside cells can never be inner, but they still receive an area entry
                    // below.
                    var isWallCell = outsideCells.Contains(cell);

                    var cellPt = roomDimensionData.GetCellPtAt(x, y, pipeDistance, false);
                    if (!isWallCell && thickerPipingInUse && !outerCells.Contains(cell))
                    {
                        // add to inner cells even if value will be later set to 0 (gate etc)
                        // and will not be a room border cell, since
                        // if it was interfering with it (also by process of elimination), it would already had been added as border cell
                        innerCells.Add(cell);
                    }
                    // Square of side pipeDistance centred on the cell point; this is the footprint
                    // that one cell represents.
                    var cellBox = new Polygon2D(
                        new Point2D(cellPt.X - pipeDistance / 2.0, cellPt.Y - pipeDistance / 2.0),
                        new Point2D(cellPt.X + pipeDistance / 2.0, cellPt.Y - pipeDistance / 2.0),
                        new Point2D(cellPt.X + pipeDistance / 2.0, cellPt.Y + pipeDistance / 2.0),
                        new Point2D(cellPt.X - pipeDistance / 2.0, cellPt.Y + pipeDistance / 2.0));

                    // The square's share inside the room polygon, divided by 1E6. For example, a
                    // 100 × 100 square fully inside gives 10000 / 1E6 = 0.01, and one half outside
                    // gives 0.005.
                    var cellArea = CalculateAreaInsideRoom(cellBox, room.Area) / 1E6;
                    // in case obstacle is completely enclosed by wall cells, like a pole on the corner
                    if (obstacleHashSet.Contains(cell))
                    {
                        // The obstacle keeps its key with area 0, so later direct reads such as
                        // cellAreas[n] still find it.
                        cellAreas[cell] = 0;
                    }
                    else
                    {
                        cellAreas[cell] = cellArea;
                    }
                }
            }
            #endregion

            #region 3) Iterate through all cells to refine them
            if (thickerPipingInUse)
            {
                #region refine processed cell areas

                // visited_cells holds cells already placed in a block. deleted_rows collects X
                // values, and deleted_cols Y values, of block cells lying off the start cell's own
                // X or Y. No cell with such an X or Y can start a block later.
                var visited_cells = new HashSet<Int2>();
                var deleted_rows = new HashSet<int>();
                var deleted_cols = new HashSet<int>();

                // Each eligible cell starts a tickerAreaRatio × tickerAreaRatio block with itself
                // at the low-X, low-Y corner. With ratio 2, once (0,0) is processed, X = 1 and Y =
                // 1 are barred everywhere, so in ascending order block starts fall on every second
                // X and Y. A ratio of 1 makes every cell its own block; 0 gives empty blocks; a
                // negative ratio makes Enumerable.Range throw.
                cellAreas.Keys.ToList().ForEach(cell =>
                {
                    // invalid cell: skip
                    if (visited_cells.Contains(cell) || deleted_rows.Contains(cell.X) || deleted_cols.Contains(cell.Y))
                    {
                        return;
                    }
                    // visited marks only a very limited number of cells: these have area 
                    // and need to be assigned to their 'main cell'  
                    var kernel_cells =
                        (from dX in Enumerable.Range(0, tickerAreaRatio)
                         from dY in Enumerable.Range(0, tickerAreaRatio)
                         select (new Int2(cell.X + dX, cell.Y + dY)))
                        .Where(c => cellAreas.ContainsKey(c)).ToList();
                    var mainCell = cell;
                    // The block without its start cell. Near the grid's upper edges the block is
                    // clipped to cells that exist in cellAreas.
                    var other_cells = kernel_cells.Except(new List<Int2>() { mainCell }).ToList();
                    other_cells.ForEach(_c => // mark other cells in new row so that they are skipped later (to not double processed them)                        
                    {
                        // Marking by X and by Y separately bars whole grid lines, not only this
                        // block's cells, so blocks cannot overlap.
                        if (mainCell.X != _c.X && !deleted_rows.Contains(_c.X))
                        {
                            deleted_rows.Add(_c.X);
                        }
                        if (mainCell.Y != _c.Y && !deleted_cols.Contains(_c.Y))
                        {
                            deleted_cols.Add(_c.Y);
                        }
                    });
                    // Every block cell is marked visited, whatever its kind, so no cell is placed
                    // in two blocks.
                    kernel_cells.ForEach(_c => { visited_cells.Add(_c); });
                    var innerKernelCells = kernel_cells.Where(c => innerCells.Contains(c)).ToList();
                    // if the main cell is an inner cell, merge the inner cells of its kernel into it
                    if (innerKernelCells.Any() && innerCells.Contains(mainCell))
                    {
                        // Only inner cells merge. Outer or outside cells in the block keep their
                        // own areas and are not listed in OtherCells.
                        var otherCells = other_cells.Where(c => innerCells.Contains(c)).ToList();
                        // then adapt main cell and its innerCellInfo
                        innerCellInfos[mainCell] = new InnerAreaCell() { MainCell = mainCell, OtherCells = otherCells };
                        // The main cell's area becomes the sum over the block's inner non-obstacle
                        // cells, its own area included. Four inner cells of 0.01 give 0.04, or
                        // 0.03 when one of them is an obstacle.
                        cellAreas[cell] = innerKernelCells.Where(c => !obstacleHashSet.Contains(c)).Sum(c => cellAreas[c]);
                        // others: remove from processed cells
                        otherCells.ForEach(_c =>
                        {
                            // Merged cells are zeroed rather than removed, so every key stays
                            // readable through cellAreas[...] later on.
                            cellAreas[_c] = 0;
                        });
                    }
                });

                // inner cells of skipped rows / columns that still have an area are merged into the nearest main cell
                innerCells.ForEach(cell =>
                {
                    // Catches inner cells on barred lines that no inner block start absorbed, such
                    // as cells in a block whose start cell was not inner.
                    if (deleted_rows.Contains(cell.X) || deleted_cols.Contains(cell.Y))
                    {
                        if (cellAreas[cell] > 0)
                        {
                            // Finds the nearest main cell by Manhattan distance. MoreLinq's MinBy
                            // yields every tied entry, and FirstOrDefault takes the first of them.
                            var innerCellInfo = innerCellInfos.MinBy(_c =>
                            {
                                var diff = _c.Value.MainCell - cell;
                                return Math.Abs(diff.X) + Math.Abs(diff.Y);
                            }).FirstOrDefault().Value;
                            // The area moves rather than being copied, so the total stays the
                            // same, and the cell is recorded in that main cell's OtherCells list.
                            cellAreas[innerCellInfo.MainCell] += cellAreas[cell];
                            cellAreas[cell] = 0;
                            innerCellInfo.OtherCells.Add(cell);
                        }
                    }
                });

                #endregion

                #region refine main cell connections

                // Links main cells to one another. Candidates lie tickerAreaRatio steps away along
                // each axis and diagonal, inside the grid, and are neither obstacles nor outside.
                // Each candidate is then replaced by its nearest main cell, so links always end at
                // main cells.
                innerCellInfos.ForEach(innerCellInfo =>
                {
                    var cell = innerCellInfo.Value.MainCell;
                    var neighbors = new List<Int2>()
                    {
                        new Int2(cell.X - tickerAreaRatio, cell.Y),
                        new Int2(cell.X + tickerAreaRatio, cell.Y),
                        new Int2(cell.X, cell.Y - tickerAreaRatio),
                        new Int2(cell.X, cell.Y + tickerAreaRatio),
                        new Int2(cell.X - tickerAreaRatio, cell.Y - tickerAreaRatio),
                        new Int2(cell.X + tickerAreaRatio, cell.Y - tickerAreaRatio),
                        new Int2(cell.X + tickerAreaRatio, cell.Y + tickerAreaRatio),
                        new Int2(cell.X - tickerAreaRatio, cell.Y + tickerAreaRatio)
                    }.Where(c => c.X >= 0 && c.X < roomDimensionData.Width &&
                        c.Y >= 0 && c.Y < roomDimensionData.Height &&
                        !obstacleCells.Any(cInfo => cInfo.Item1.Equals(c)) &&
                        !outsideCells.Contains(c)).ToList();

                    // The cardinal subset of the candidates; only these can produce 4-neighbor
                    // links.
                    var innerCellNeighborsFour = Get4Neighbor(cell, tickerAreaRatio).Where(c =>
                        c.X >= 0 && c.X < roomDimensionData.Width &&
                        c.Y >= 0 && c.Y < roomDimensionData.Height &&
                        !obstacleCells.Any(cInfo => cInfo.Item1.Equals(c)) &&
                        !outsideCells.Contains(c)).ToList();

                    // Both lists are created even when nothing qualifies, so every main cell gets
                    // an entry in both dictionaries. The outer-cell pass relies on this when it
                    // adds reverse links.
                    if (!cellNeighborsFour.ContainsKey(cell))
                    {
                        cellNeighborsFour[cell] = new List<Int2>();
                    }
                    if (!cellNeighborsEight.ContainsKey(cell))
                    {
                        cellNeighborsEight[cell] = new List<Int2>();
                    }

                    neighbors.ForEach(n =>
                    {
                        // Resolves the candidate to the main cell nearest to it by Manhattan
                        // distance; ties go to the first one found.
                        var mainCell = innerCellInfos.MinBy(_c =>
                        {
                            var diff = _c.Value.MainCell - n;
                            return Math.Abs(diff.X) + Math.Abs(diff.Y);
                        }).FirstOrDefault().Value.MainCell;
                        var pointDiff = mainCell - cell;
                        if (innerCellNeighborsFour.Contains(n))
                        {
                            // A candidate that resolves back to this same cell adds no link.
                            if (Math.Abs(pointDiff.X) > 0 || Math.Abs(pointDiff.Y) > 0)
                            {
                                // diagonal main cells only count as cardinal neighbors next to walls
                                if (Math.Abs(pointDiff.X) <= 0 || Math.Abs(pointDiff.Y) <= 0 || nearWallCellPts.Contains(cell) || externalWallPts.Contains(cell))
                                {
                                    // Reached when the main cells share an X or a Y, as with a
                                    // difference of (2,0). A difference like (2,1) is accepted
                                    // only when this cell is in nearWallCellPts or
                                    // externalWallPts.
                                    cellNeighborsFour[cell].Add(mainCell);
                                }
                            }
                        }
                        // Every distinct resolved main cell joins the 8-neighbor list; the
                        // Contains check stops two candidates that resolve to the same main cell
                        // from adding it twice.
                        if (!cellNeighborsEight[cell].Contains(mainCell))
                        {
                            if (Math.Abs(pointDiff.X) > 0 || Math.Abs(pointDiff.Y) > 0)
                            {
                                cellNeighborsEight[cell].Add(mainCell);
                            }
                        }
                    });
                });

                #endregion

                #region refine outer cell connections

                // Links each outer cell, one step away, to adjacent outer cells and to the main
                // cells that stand for adjacent inner cells.
                for (var x = 0; x < roomDimensionData.Width; x++)
                {
                    for (var y = 0; y < roomDimensionData.Height; y++)
                    {
                        var cell = new Int2(x, y);
                        if (outerCells.Contains(cell))
                        {
                            var neighborsEight = new List<Int2>()
                            {
                                new Int2(cell.X - 1, cell.Y),
                                new Int2(cell.X + 1, cell.Y),
                                new Int2(cell.X, cell.Y - 1),
                                new Int2(cell.X, cell.Y + 1),
                                new Int2(cell.X - 1, cell.Y - 1),
                                new Int2(cell.X + 1, cell.Y - 1),
                                new Int2(cell.X + 1, cell.Y + 1),
                                new Int2(cell.X - 1, cell.Y + 1)
                            }.Where(n =>
                                n.X >= 0 && n.X < roomDimensionData.Width &&
                                n.Y >= 0 && n.Y < roomDimensionData.Height &&
                                !obstacleCells.Any(cInfo => cInfo.Item1.Equals(n)) &&
                                !outsideCells.Contains(n)
                                ).ToList();

                            // The cardinal subset of the eight neighbors; only these can produce
                            // 4-neighbor links.
                            var neighborsCandidatesFour = Get4Neighbor(cell, 1).Where(n =>
                                n.X >= 0 && n.X < roomDimensionData.Width &&
                                n.Y >= 0 && n.Y < roomDimensionData.Height &&
                                !obstacleCells.Any(cInfo => cInfo.Item1.Equals(n)) &&
                                !outsideCells.Contains(n)
                                ).ToList();

                            // Lists are created here for outer cells, which the main-cell pass
                            // never keys.
                            if (!cellNeighborsFour.ContainsKey(cell))
                            {
                                cellNeighborsFour[cell] = new List<Int2>();
                            }
                            if (!cellNeighborsEight.ContainsKey(cell))
                            {
                                cellNeighborsEight[cell] = new List<Int2>();
                            }

                            neighborsEight.ForEach(n =>
                            {
                                if (neighborsCandidatesFour.Contains(n))
                                {
                                    if (outerCells.Contains(n))
                                    {
                                        // Outer cardinal neighbors are linked directly, with no
                                        // merge lookup.
                                        cellNeighborsFour[cell].Add(n);
                                    }
                                    else if (innerCells.Contains(n))
                                    {
                                        // An inner neighbor with positive area stands for itself.
                                        // Otherwise, the merged entry that lists it, as main cell
                                        // or other cell, supplies the main cell.
                                        var mainCell = cellAreas[n] > 0 ? n : innerCellInfos.FirstOrDefault(_c => _c.Value.MainCell.Equals(n) || _c.Value.OtherCells.Contains(n)).Value.MainCell;
                                        var pointDiff = mainCell - cell;
                                        // Uses the same rule as the main-cell links: shared X or
                                        // Y, or this cell lying in one of the wall point sets.
                                        if (Math.Abs(pointDiff.X) <= 0 || Math.Abs(pointDiff.Y) <= 0 || nearWallCellPts.Contains(cell) || externalWallPts.Contains(cell))
                                        {
                                            if (!cellNeighborsFour[cell].Contains(mainCell))
                                            {
                                                cellNeighborsFour[cell].Add(mainCell);
                                            }
                                            // Mirrors the link onto the main cell so that both
                                            // ends list each other; the ContainsKey check skips a
                                            // main cell that has no list.
                                            if (cellNeighborsFour.ContainsKey(mainCell) && !cellNeighborsFour[mainCell].Contains(cell))
                                            {
                                                cellNeighborsFour[mainCell].Add(cell);
                                            }
                                        }
                                    }
                                }

                                // Outer neighbors in any of the eight directions go straight into
                                // the 8-neighbor list, and handling of that neighbor ends here.
                                if (outerCells.Contains(n))
                                {
                                    cellNeighborsEight[cell].Add(n);
                                    return;
                                }
                                if (innerCells.Contains(n))
                                {
                                    // if any of the neighbor cells is covered by main merged cell, choose main merged cell
                                    var mainCell = cellAreas[n] > 0 ? n : innerCellInfos.MinBy(_c =>
                                    {
                                        var diff = _c.Value.MainCell - n;
                                        return Math.Abs(diff.X) + Math.Abs(diff.Y);
                                    }).FirstOrDefault().Value.MainCell;
                                    // Unlike the 4-neighbor lookup above, a zero-area inner
                                    // neighbor here resolves to the nearest main cell by Manhattan
                                    // distance, not to the entry that lists it.
                                    var pointDiff = mainCell - cell;
                                    if (Math.Abs(pointDiff.X) > 0 || Math.Abs(pointDiff.Y) > 0)
                                    {
                                        if (!cellNeighborsEight[cell].Contains(mainCell))
                                        {
                                            cellNeighborsEight[cell].Add(mainCell);
                                        }
                                        // Mirrors the 8-neighbor link, so the main cell also lists
                                        // this outer cell.
                                        if (cellNeighborsEight.ContainsKey(mainCell) && !cellNeighborsEight[mainCell].Contains(cell))
                                        {
                                            cellNeighborsEight[mainCell].Add(cell);
                                        }
                                    }
                                }
                            });
                        }
                    }
                }
                #endregion
            }
            #endregion

            #region mark cells next to marked obstacles as outer cells
            for (var x = 0; x < roomDimensionData.Width; x++)
            {
                for (var y = 0; y < roomDimensionData.Height; y++)
                {
                    var cell = new Int2(x, y);
                    if (!outsideCells.Contains(cell) &&
                        !obstacleCells.Any(cInfo => cInfo.Item1.Equals(cell)) &&
                        obstacleCells.Any(oc =>
                        {
                            var dX = Math.Abs(oc.Item1.X - cell.X);
                            var dY = Math.Abs(oc.Item1.Y - cell.Y);
                            return oc.Item2 && (dX == 1 ^ dY == 1);
                        }))
                    {
                        outerCells.Add(cell);
                    }
                }
            }
            #endregion

            // When thicker piping is off, only cellAreas is filled; the two neighbor dictionaries,
            // the inner set and the merge info come back empty.
            return (cellAreas, cellNeighborsFour, cellNeighborsEight, innerCells, innerCellInfos, coldAreaDistanceIdx);
        }

        /// <summary>
        /// Area of the polygon with each vertex truncated to an integer, because ClipperLib works
        /// on integer points. For example, a vertex at (10.9, 3.2) counts as (10, 3).
        /// </summary>
        public double CalculatePolygonArea(Polygon2D polygon)
        {
            return Clipper.Area(polygon.Vertices.Select(v => new IntPoint((int)v.X, (int)v.Y)).ToList());
        }
        /// <summary>
        /// Overlap area of polygonPart with polygonMain, summed over every piece Clipper returns.
        /// Returns 0 when clipping fails or the polygons do not meet.
        /// </summary>
        public double CalculateIntersectionArea(Polygon2D polygonPart, Polygon2D polygonMain)
        {
            var clipper = new Clipper();

            clipper.AddPolygon(polygonMain.Vertices.Select(v => new IntPoint((int)v.X, (int)v.Y)).ToList(), PolyType.ptClip);
            clipper.AddPolygon(polygonPart.Vertices.Select(v => new IntPoint((int)v.X, (int)v.Y)).ToList(), PolyType.ptSubject);

            var _polygons = new List<List<IntPoint>>();
            double area = 0;
            if (clipper.Execute(ClipType.ctIntersection, _polygons))
            {
                // Result rings are wrapped as Polygon2D and converted back to integer points for
                // Clipper.Area. Their coordinates are already whole numbers, so the round trip
                // keeps them as they are.
                var polygon = _polygons.Select(s => new Polygon2D(s.Select(v => new Point2D(v.X, v.Y)).ToList())).ToList();
                if (polygon.Any())
                {
                    area = polygon.Sum(p => Clipper.Area(p.Vertices.Select(v => new IntPoint((int)v.X, (int)v.Y)).ToList()));
                }
            }
            return area;
        }

        /// <summary>
        /// Area of the cell square inside the room, in the room's squared units, before step 2
        /// divides it. The room is the clip polygon and the cell the subject, so only the cell's
        /// part is measured.
        /// </summary>
        private double CalculateAreaInsideRoom(Polygon2D cellBox, Polygon2D roomArea)
        {
            var clipper = new Clipper();

            clipper.AddPolygon(roomArea.Vertices.Select(v => new IntPoint((int)v.X, (int)v.Y)).ToList(), PolyType.ptClip);
            clipper.AddPolygon(cellBox.Vertices.Select(v => new IntPoint((int)v.X, (int)v.Y)).ToList(), PolyType.ptSubject);

            var _polygons = new List<List<IntPoint>>();
            // This starts from the full box area, which is returned unchanged when execution fails.
            // A cell wholly outside the room yields no polygon and gets 0.
            double area = Clipper.Area(cellBox.Vertices.Select(v => new IntPoint((int)v.X, (int)v.Y)).ToList());
            if (clipper.Execute(ClipType.ctIntersection, _polygons))
            {
                var polygon = _polygons.Select(s => new Polygon2D(s.Select(v => new Point2D(v.X, v.Y)).ToList())).ToList();
                if (polygon.Any())
                {
                    // A cell cut by the room outline can yield several pieces, and their areas are
                    // added together.
                    area = polygon.Sum(p => Clipper.Area(p.Vertices.Select(v => new IntPoint((int)v.X, (int)v.Y)).ToList()));
                }
                else
                {
                    area = 0;
                }
            }
            return area;
        }
    }
}
