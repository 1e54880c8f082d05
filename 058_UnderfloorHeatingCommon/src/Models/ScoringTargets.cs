/*
 * Holds the measured fractions that feed the route score. The description properties show each
 * fraction multiplied by 100 with a percent sign, formatted in the current culture.
 */
namespace UnderfloorHeating.Common.Models
{
    public class ScoringTargets
    {
        public double TurnCountPercentage { get; set; }
        public double UncoveredAreaPercentage { get; set; }
        public double HeatBalance { get; set; }
        public double PatternPenaltyPercentage { get; set; }

        public double PatternLayoutPenaltyPercentage { get; set; }

        /// <summary>
        /// Uses two decimals, unlike the other descriptions, so 0.1234 shows as "12.34 %" here but
        /// as "12.3 %" elsewhere. PatternLayoutPenaltyPercentage has no description.
        /// </summary>
        public string TurnCountDescription
        {
            get
            {
                return $"{TurnCountPercentage * 100:N2} %";
            }
        }

        public string UncoveredAreaPercentageDescription
        {
            get
            {
                return $"{UncoveredAreaPercentage * 100:N1} %";
            }
        }

        public string HeatBalanceDescription
        {
            get
            {
                return $"{HeatBalance * 100:N1} %";
            }
        }

        public string PatternPenaltyPercentageDescription
        {
            get
            {
                return $"{PatternPenaltyPercentage * 100:N1} %";
            }
        }
    }
}
