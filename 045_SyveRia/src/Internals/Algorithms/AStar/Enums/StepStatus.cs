/*
 * Two-state result of a single search step: Continue or Break.
 */
namespace SyveRia.Internals.Algorithms.AStar.Enums
{
    public enum StepStatus
    {
        Continue,
        Break,
    }
}
