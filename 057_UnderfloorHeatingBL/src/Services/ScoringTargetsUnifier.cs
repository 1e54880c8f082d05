using System;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Services
{
    /// <summary>
    /// Brings every target into the range 0 (best) to 1 (worst); a value that is not a number
    /// counts as the worst.
    /// </summary>
    public class ScoringTargetsUnifier : IScoringTargetsUnifier
    {
        public ScoringTargets UnifyScoringTargets(ScoringTargets targets)
        {
            return new ScoringTargets
            {
                TurnCountPercentage = Unify(targets.TurnCountPercentage),
                UncoveredAreaPercentage = Unify(targets.UncoveredAreaPercentage),
                HeatBalance = Unify(targets.HeatBalance),
                PatternPenaltyPercentage = Unify(targets.PatternPenaltyPercentage),
                PatternLayoutPenaltyPercentage = Unify(targets.PatternLayoutPenaltyPercentage),
            };
        }

        private static double Unify(double value) => double.IsNaN(value) ? 1 : Math.Max(0, Math.Min(1, value));
    }
}
