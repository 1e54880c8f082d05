/*
 * Describes a solution: score, coverage, preferred maximum route length, and an ML flag with its
 * confidence level.
 */
namespace BelviLix.AutoDesign.Models.Interfaces.Data.Result
{
    public interface IRoutingSolutionMetaData
    {
        float Score { get; }
        float Coverage { get; }
        double PreferredMaxRouteLength { get; }
        bool MLEnabled { get; }
        float MLConfidenceLevel { get; }
    }
}
