using BelviLix.AutoDesign.Models.Interfaces;

namespace BelviLix.AutoDesign.ML.RadiatorConnections.Score.Interfaces.Services;

/// <summary>
/// Service for scoring solutions.
/// </summary>
public interface IScoreService
{
    /// <summary>
    /// Calculates the score for a given result.
    /// </summary>
    double[] Score(IMADResult result, IMADParameter madParam);
}
