/*
 * Keeps a reduced, list-free form of a route price result. It stores the same targets, scoring and
 * return flag and computes its own score at construction. That score differs from the full
 * result's: it multiplies by ReturnRouteFactor instead of FactorMultiplier and leaves out both
 * pattern terms.
 */
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.Common.Models
{
    public class SerializableBranchAndBoundRoutePriceResult
    {
        public SerializableBranchAndBoundRoutePriceResult(double realTurnCountPercentage, ScoringTargets scoringTargets, bool isReturnRoutable, UnderfloorHeatingResultScoring scoring)
        {
            this.PureTurnPercentage = realTurnCountPercentage;
            this.ScoringTargets = scoringTargets;
            this.IsReturnRoutable = isReturnRoutable;
            this.Scoring = scoring;
            // Scoring and ScoringTargets must already be set, since CalculateScore reads them.
            this.Score = CalculateScore();
        }
        public ScoringTargets ScoringTargets { get; set; }
        public double PureTurnPercentage { get; set; }
        public bool IsReturnRoutable { get; set; }
        public double ReturnRouteFactor
        {
            get
            {
                return IsReturnRoutable ? 1 : Scoring.ReturnRouteFactor;
            }
        }

        public UnderfloorHeatingResultScoring Scoring { get; set; }
        public double Score { get; set; }
        /// <summary>
        /// For example, a route that is not return-routable, a ReturnRouteFactor of 1.5 and a
        /// weighted sum of 0.4 give 0.6.
        /// </summary>
        public double CalculateScore()
        {
            return ReturnRouteFactor * (ScoringTargets.TurnCountPercentage * Scoring.TurnCountFactor + ScoringTargets.UncoveredAreaPercentage * Scoring.CoverageFactor
                + ScoringTargets.HeatBalance * Scoring.ExternalWallAreaFactor);
        }

        public string FormulaDescription
        {
            get
            {
                return string.Format("{0:N1}*({1:N1}*{2}% + {3:N1}*{4}% + {5:N1}*{6}%)",
                    ReturnRouteFactor,
                    ScoringTargets.TurnCountPercentage * 100, Scoring.TurnCountFactor,
                    ScoringTargets.UncoveredAreaPercentage * 100, Scoring.CoverageFactor,
                    ScoringTargets.HeatBalance * 100, Scoring.ExternalWallAreaFactor
                    );
            }
        }
    }
}
