using System.Collections.Generic;
using System.Linq;
using SyveRia.Models.Grid;
using UnderfloorHeating.Common.Models.Grid;

namespace UnderfloorHeating.Common.Models.Tree
{
    /// <summary>
    /// Best-first walk along the walls of an area grid: each node extends a path toward the
    /// remaining target cells (the external-wall corners and the start cell); reaching a target
    /// drops the other open nodes, and the search ends when no target is left.
    /// </summary>
    public class ExploringTree
    {
        private readonly AreaGrid2D _grid;
        private readonly List<GridCell> _targets;
        private readonly List<TreeNode> _openNodes = new List<TreeNode>();

        public ExploringTree(AreaGrid2D grid, List<(GridCell, bool)> targets)
        {
            _grid = grid;
            _targets = targets.Select(t => t.Item1).ToList();
            // The walk keeps to the cells along the walls; the targets are always reachable cells.
            CurrentSearchPoints = new HashSet<GridCell>(grid.NearWallCells.Concat(grid.NearExternalWallCells).Concat(_targets));
            IsSearchCompleted = _targets.Count == 0;
        }

        public HashSet<GridCell> CurrentSearchPoints { get; }

        public bool IsSearchCompleted { get; private set; }

        /// <summary>
        /// The node that reached the most targets; the root until one is reached.
        /// </summary>
        public TreeNode BestTreeNode { get; private set; }

        private int _bestReached = -1;

        /// <summary>
        /// With no parent the moves make the root path; otherwise the parent's path is extended by
        /// the moves, unless they come back onto it.
        /// </summary>
        public void AddNode(TreeNode parent, List<GridCell> moves)
        {
            if (IsSearchCompleted && parent != null) return;

            TreeNode node;
            if (parent == null)
            {
                node = new TreeNode(_grid, moves.ToList());
            }
            else
            {
                if (moves.Any(m => parent.CPath.Contains(m))) return;
                node = new TreeNode(parent, parent.CPath.Concat(moves).ToList());
            }

            var reached = moves.Where(m => _targets.Contains(m)).ToList();
            if (reached.Any())
            {
                reached.ForEach(r => _targets.Remove(r));
                _openNodes.Clear();
                _reachedCount += reached.Count;
                IsSearchCompleted = _targets.Count == 0;
            }

            if (_reachedCount > _bestReached)
            {
                _bestReached = _reachedCount;
                BestTreeNode = node;
            }

            if (!IsSearchCompleted)
                _openNodes.Add(node);
        }

        private int _reachedCount;

        /// <summary>
        /// Takes the open node nearest to a remaining target (ties: the shorter path); null when
        /// none is open.
        /// </summary>
        public TreeNode GetNextNodeForExploration()
        {
            if (_openNodes.Count == 0 || _targets.Count == 0) return null;
            var next = _openNodes
                .OrderBy(n => _targets.Min(t => t.Point.Value.DistanceTo(n.CNode.Point.Value)))
                .ThenBy(n => n.CPath.Count)
                .First();
            _openNodes.Remove(next);
            return next;
        }

        public int GetCurrentExploringNodeNumber() => _openNodes.Count;
    }
}
