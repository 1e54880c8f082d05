/*
 * Holds one A* search step: the grid value reached, its accumulated cost, its queue priority, a
 * link to its predecessor, and whether it turns.
 */
using Priority_Queue;
using SyveRia.Interfaces.AStar;

namespace SyveRia.Internals.Algorithms.AStar.Data
{
    public class AStarNode<TNode> : FastPriorityQueueNode where TNode : ISpaceGridPosition
    {
        #region Cost

        public float Cost { get; set; }

        #endregion

        #region Previous

        /// <summary>
        /// Followed back to null to rebuild the path from the start.
        /// </summary>
        public AStarNode<TNode> Previous { get; set; }

        #endregion

        #region Value

        public TNode Value { get; set; }

        #endregion


        #region MakesTurn
        /// <summary>
        /// If this node makes a turn.
        /// </summary>
        public bool MakesTurn { get; set; }

        #endregion

        #region Iteration

        /// <summary>
        /// Counts steps from the start node, which has 0.
        /// </summary>
        public int Iteration { get; set; }

        #endregion

        public AStarNode(float cost, TNode value, AStarNode<TNode> previous, float priority, bool makesTurn, int iteration)
        {
            Cost = cost;
            Value = value;
            Previous = previous;
            // The queue orders by Priority, which can add a heuristic estimate to Cost.
            this.Priority = priority;
            MakesTurn = makesTurn;
            Iteration = iteration;
        }
    }
}
