/*
 * Grows a search tree of grid paths that tries to reach every target point, expanding one frontier
 * node at a time. The constructor drops starting-path points from the targets and builds a root
 * whose neighbour frontier holds the free neighbours of the path's last point.
 * GetNextNodeForExploration removes a frontier node, AddNode adds a child extending it, and
 * CheckEndCondition marks the search complete once no targets or frontier nodes remain.
 * _target_points is shared state that AddNode shrinks as targets are reached, and reaching one
 * clears the frontier. BestTreeNode keeps the node that has reached the most targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Models.Geometry;
using SyveRia.Interfaces;

namespace SyveRia.Models.Tree
{
    public class ExploringTree
	{
		/// <summary>
		/// Starts as the cells near internal walls followed by those near external walls; it is
		/// replaced by a node's neighbour path when a return-to-start target is added.
		/// </summary>
		public List<Int2> CurrentSearchPoints;
		public bool NeedToGetBackToStartPoint { get; set; }
		public bool IsSearchCompleted{ get; set; }
		public TreeNode BestTreeNode { get; set; }

		private TreeNode _rootNode;
		private List<Int2> _target_points;
		private readonly HamiltonianBbAlgorithmData _data;
		private readonly INeighborService _neighborService;
		/// <summary>
		/// Frontier of nodes still to expand; cleared whenever a node reaches a target.
		/// </summary>
		private List<TreeNode> _currentExplorationNodes = new List<TreeNode>();

		public ExploringTree(HamiltonianBbAlgorithmData data, INeighborService neighborService, List<Int2> starting_path,
			List<Int2> target_points)
		{
			_data = data;
			_neighborService = neighborService;
			// Except also drops duplicates, so each remaining target appears once.
			_target_points = target_points.Except(starting_path).ToList();

			// Free neighbours of the path's last point are looked up among room points that are
			// not on the starting path; starting_path must be non-empty for Last to succeed.
			_rootNode = new TreeNode(null, starting_path,
				_neighborService.GetFreeNeighbors(starting_path.Last(), new HashSet<Int2>(_data.RoomPoints.Except(starting_path)), _data, 4),
				_target_points);
			// With no targets, the root is not queued and the search counts as complete at once.
			if (target_points.Count > 0)
				_currentExplorationNodes.Add(_rootNode);
			CurrentSearchPoints = _data.Grid.CellsNearWalls.Concat(_data.Grid.CellsNearExternalWalls).ToList();

			IsSearchCompleted = target_points.Count <= 0;

			// The root stays the best node until some child reaches more targets.
			BestTreeNode = _rootNode;
		}

		public void AddNode(TreeNode pNode, List<Int2> moveToNeighbor)
		{
			// Should not move back to the parent path
			if (pNode.CPath.Any(n => n.Equals(moveToNeighbor.Last()))) return;

			// Stop to explore if the node is found before.
			if (IsSearchCompleted) return;

			// Copies the parent's lists so that building the child never alters the parent.
			List<Int2> childPath = pNode.CPath.ToList();
			List<Int2> childNeighborPath = pNode.CNeighborPath.ToList();
			List<Int2> childTargetPoints = pNode.CTargetPoints.ToList();
			bool moveCompleted = true;
			foreach (var neighbor in moveToNeighbor)
			{
				childPath.Add(neighbor);

				List<Int2> freeNeighbors = _neighborService.GetFreeNeighbors(neighbor,
					new HashSet<Int2>(_data.RoomPoints.Except(childPath)), _data, 4);
				// Except removes path cells and duplicates, so the neighbour path stays a distinct
				// set of cells off the path.
				childNeighborPath = childNeighborPath.Concat(freeNeighbors).Except(childPath).ToList();

				// If no valid end neighbour is left off the path, the last step is undone and the
				// move is marked incomplete; e.g. moves [a, b] where b takes the last free end
				// neighbour keep only a.
				if (_data.ValidEndNeighbors.Except(childPath).ToList().Count < 1)
				{
					childPath = childPath.Take(childPath.Count - 1).ToList();
					moveCompleted = false;
					break;
				}

			}

			TreeNode childNode = new TreeNode(pNode, childPath, childNeighborPath, childTargetPoints);
			// May clear the frontier and shrink _target_points before the queueing test below.
			var isTargetUpdated = UpdateTargetIndices(childNode);
			// True only when a return-to-start target was just added, so the child's remaining
			// targets are recomputed from the updated list.
			if (isTargetUpdated)
			{
				childNode.CTargetPoints = _target_points.Except(childPath).ToList();
			}

			// Replaced only when the child has reached strictly more targets; on equal counts the
			// earlier node is kept.
			if (BestTreeNode == null ||
			    (BestTreeNode != null && BestTreeNode.CReachedTargetPoints.Count < childNode.CReachedTargetPoints.Count))
				BestTreeNode = childNode;

			// An incomplete move can still become the best node but is never expanded; a child is
			// queued only while targets remain and it has reached at least as many as the best.
			if (
				moveCompleted &&
				_target_points.Count > 0 &&
				childNode.CReachedTargetPoints.Count >= BestTreeNode.CReachedTargetPoints.Count
			)
				_currentExplorationNodes.Add(childNode);
		}


		public void CheckEndCondition()
		{
			// An empty frontier also ends the search, because no node is left to expand.
			if (_target_points.Count == 0 || _currentExplorationNodes.Count == 0)
				IsSearchCompleted = true;
		}

		/// <summary>
		/// Squared Euclidean distance, which is enough for comparing; e.g. (1, 2) and (4, 6) give 9
		/// + 16 = 25.
		/// </summary>
		float GetDistance(Int2 a, Int2 b)
		{
			int dx = a.X - b.X, dy = a.Y - b.Y;
			return dx * dx + dy * dy;
		}

		public TreeNode GetNextNodeForExploration()
		{
			// First pass collects the indices of the nodes whose nearest target is closest; with
			// no targets every distance stays MaxValue, so every node ties.
			float minDisToTarget = float.MaxValue;
			List<int> minDistInd = new List<int>();
			for (int i = 0; i < _currentExplorationNodes.Count; i++)
			{
				var curNode = _currentExplorationNodes[i];
				float cMinDist = float.MaxValue;
				_target_points.ForEach(t =>
				{
					float d = GetDistance(curNode.CNode, t);
					if (d < cMinDist)
						cMinDist = d;
				});
				if (cMinDist < minDisToTarget)
				{
					minDistInd.Clear();
					minDisToTarget = cMinDist;
				}

				if (cMinDist == minDisToTarget)
					minDistInd.Add(i);
			}

			float minPath = float.MaxValue;
			int index = 0;
			// Second pass takes the shortest path among the ties, the first one winning; e.g. A at
			// distance 4 with path 10, B at 4 with path 7 and C at 9 yields B.
			for (int i = 0; i < minDistInd.Count; i++)
			{
				int cLen = _currentExplorationNodes[minDistInd[i]].CPath.Count;
				if (cLen < minPath)
				{
					minPath = cLen;
					index = minDistInd[i];
				}
			}

			// The frontier must not be empty, or index 0 is out of range.
			TreeNode tn = _currentExplorationNodes[index];
			_currentExplorationNodes.RemoveAt(index);
			return tn;
		}

		public int GetCurrentExploringNodeNumber() { return _currentExplorationNodes.Count; }

		/// <summary>
		/// Returns true only when the last target is reached after the start point was reached as a
		/// target and a new target next to the start has been added.
		/// </summary>
		private bool UpdateTargetIndices(TreeNode nNode)
		{
			// if we arrive at the node that is equal to target points, we remove that from the target points list
			if (_target_points.Any(c => c.Equals(nNode.CNode)))
			{
				// Clearing the frontier commits the search to the branch that just reached a
				// target; AddNode may still queue this node afterwards.
				_currentExplorationNodes.Clear();
				_target_points.Remove(nNode.CNode);
				if (_target_points.Count > 0)
				{
					// Reaching the start point as a target while others remain sets a flag that
					// the route must return next to the start.
					if (_data.StartPoint.Equals(nNode.CNode))
						NeedToGetBackToStartPoint = true;
				}

				if (_target_points.Count == 0 && NeedToGetBackToStartPoint)
				{
					var freeCells = new HashSet<Int2>(_data.RoomPoints.Except(nNode.CPath));
					// Free neighbours of the start point, requested with 8; when none are free,
					// all room points off the path become candidates.
					var startPtNeighbors = _neighborService.GetFreeNeighbors(_data.StartPoint, freeCells, _data, 8);
					if (startPtNeighbors.Count == 0)
						startPtNeighbors = _data.RoomPoints.Except(nNode.CPath).ToList();

					// Keeps the candidates that have at least one free neighbour and takes the one
					// with the smallest GetMagnitude to the start point; if none qualify, no
					// target is added and the search can end.
					var orderedTarget = startPtNeighbors.Where(n => _neighborService.GetFreeNeighbors(n, freeCells, _data, 4).Count > 0)
												.Select(n => (CommonTools.GetMagnitude(n, _data.StartPoint), n)).OrderBy(p => p.Item1).Select(n => n.Item2).ToList();

					if (orderedTarget.Count > 0)
						_target_points.Add(orderedTarget[0]);

					CurrentSearchPoints = nNode.CNeighborPath.ToList();
					NeedToGetBackToStartPoint = false;
					return true;

				}
			}

			return false;
		}
	}
}
