/*
 * Callbacks that drive an A* search over grid positions. They expand a node's neighbors into a
 * step, score moves with a heuristic and a cost that also reports a flag, return a status for each
 * node, and test for the goal.
 */
using SyveRia.Internals.Algorithms.AStar;
using SyveRia.Internals.Algorithms.AStar.Enums;

namespace SyveRia.Interfaces.AStar
{
    public interface ICellRouteFinderService<TNode> where TNode : ISpaceGridPosition
    {
        void NeighborFunction(TNode currentNode, TNode previousNode, AStarSearch.Step<TNode> neighbors, int iteration);

        float HeuristicFunction(TNode currentNode, int iteration);

        (float, bool) CostFunction(TNode from, TNode to, (int x, int y, int z) previousDir);

        GraphSearchStatus CheckFunction(TNode currentNode);

        bool GoalFunction(TNode currentNode);
    }
}
