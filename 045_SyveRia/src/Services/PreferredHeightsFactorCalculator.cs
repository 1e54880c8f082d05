/*
 * Returns the largest factor among preferred heights in the inclusive range loZ..hiZ, or 1 when
 * there are no factors or none fall in range.
 */
using System.Collections.Generic;
using System.Linq;
using SyveRia.Interfaces;

namespace SyveRia.Services
{
    public class PreferredHeightsFactorCalculator : IPreferredHeightsFactorCalculator
    {
        public double CalculateHeightsFactor(double loZ, double hiZ, Dictionary<int, double> heightFactors)
        {
            if ((heightFactors?.Count ?? 0) == 0)
            {
                return 1;
            }

            var preferredHeights = heightFactors.Keys.Where(preferredHeight => preferredHeight >= loZ && preferredHeight <= hiZ).ToList();

            if (!preferredHeights.Any())
            {
                return 1;
            }

            // E.g. factors {100: 2, 300: 1.5} with range 50..200 give 2.
            return preferredHeights.Select(preferredHeight =>
                        heightFactors.ContainsKey(preferredHeight) ? heightFactors[preferredHeight] : 1)
                    .Max();
        }
    }
}
