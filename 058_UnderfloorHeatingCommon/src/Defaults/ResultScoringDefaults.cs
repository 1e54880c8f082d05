/*
 * Constant starting weights for result scoring; side by side, uncovered area near external walls
 * at 40 is forty times the turn count weight of 1, and pattern at 4 four times it.
 */
namespace UnderfloorHeating.Common.Defaults
{
    /// <summary>
    /// The weights a new UnderfloorHeatingResultScoring starts with.
    /// </summary>
    public static class ResultScoringDefaults
    {
        public const double FactorMultiplier = 1;
        public const double TurnCountFactor = 1;
        public const double CoverageFactor = 2;
        public const double ExternalWallAreaFactor = 1;
        public const double PatternFactor = 4;
        public const double PatternLayoutFactor = 1;
        public const double ReturnRouteFactor = 10;
        public const double UncoveredAreaNearExternalWallFactor = 40;
    }
}
