using System.Collections.Generic;
using System.Linq;
using Priority_Queue;
using SyveRia.Models.Grid;
using UnderfloorHeating.Common.Extensions;
using UnderfloorHeating.Common.Models.Grid;
using UnderfloorHeating.Common.Route;

namespace UnderfloorHeating.Common.Models.Tree
{
    /// <summary>
    /// A partial route of the area-grid search: the cell path from the entering cell, its parent
    /// node and the figures the search ranks it by. The floor counted for coverage is the free
    /// floor of the grid when the root was made; children share it with their parent.
    /// </summary>
    public class TreeNode : FastPriorityQueueNode
    {
        private readonly AreaGrid2D _grid;
        private readonly HashSet<GridCell> _floorCells;
        private readonly double _floorArea;
        private List<GridCell> _neighborPath;
        private double? _nodeCost;

        /// <summary>
        /// Root node over the grid's free floor.
        /// </summary>
        public TreeNode(AreaGrid2D grid, List<GridCell> path)
        {
            _grid = grid;
            _floorCells = new HashSet<GridCell>(grid.FreeAreaCells);
            _floorArea = _floorCells.Sum(c => c.CoverArea);
            CPath = path;
        }

        public TreeNode(TreeNode parent, List<GridCell> path)
        {
            Parent = parent;
            _grid = parent._grid;
            _floorCells = parent._floorCells;
            _floorArea = parent._floorArea;
            CPath = path;
        }

        public TreeNode Parent { get; }

        public List<GridCell> CPath { get; }

        /// <summary>
        /// The last cell of the path.
        /// </summary>
        public GridCell CNode => CPath.Last();

        /// <summary>
        /// Free floor cells bordering the path (four directions), not on the path.
        /// </summary>
        public List<GridCell> CNeighborPath => _neighborPath ?? (_neighborPath = CPath
            .SelectMany(c => c.GetFourDirectionNeighborCells())
            .Where(c => _floorCells.Contains(c))
            .Distinct()
            .Except(CPath)
            .ToList());

        /// <summary>
        /// Length of the path through the cell centres.
        /// </summary>
        public double NodeCost => _nodeCost ??= RouteUtils.GetLength(CPath.ToPoint2Ds());

        /// <summary>
        /// Share (0..1) of the floor area the path covers.
        /// </summary>
        public double CoveredAreaPercentage
        {
            get
            {
                if (_floorArea <= 0) return _floorCells.Count == 0 ? 0 : (double)CPath.Count(_floorCells.Contains) / _floorCells.Count;
                return CPath.Distinct().Where(_floorCells.Contains).Sum(c => c.CoverArea) / _floorArea;
            }
        }

        /// <summary>
        /// Share (0..1) of the cold floor cells (next to external walls) the path leaves uncovered.
        /// </summary>
        public double ColdAreaPercentage
        {
            get
            {
                var cold = _floorCells.Where(c => c.IsInColdArea).ToList();
                if (cold.Count == 0) return 0;
                var onPath = new HashSet<GridCell>(CPath);
                return (double)cold.Count(c => !onPath.Contains(c)) / cold.Count;
            }
        }

        /// <summary>
        /// Turns per path cell (0..1).
        /// </summary>
        public double TurningAreaPercentage
        {
            get
            {
                if (CPath.Count < 3) return 0;
                int turns = 0;
                for (int i = 2; i < CPath.Count; i++)
                {
                    var d1 = CPath[i - 2].Point.Value.VectorTo(CPath[i - 1].Point.Value).Normalize();
                    var d2 = CPath[i - 1].Point.Value.VectorTo(CPath[i].Point.Value).Normalize();
                    if (d1.DotProduct(d2) < 0.999) turns++;
                }
                return (double)turns / CPath.Count;
            }
        }
    }
}
