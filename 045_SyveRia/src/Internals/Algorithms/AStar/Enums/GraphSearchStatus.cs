/*
 * Result of checking a node during graph search: continue, stop, or goal reached.
 */
namespace SyveRia.Internals.Algorithms.AStar.Enums
{
    public enum GraphSearchStatus
    {
        Continue,
        Break,
        Goal
    }
}
