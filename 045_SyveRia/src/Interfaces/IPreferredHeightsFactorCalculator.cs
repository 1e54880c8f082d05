/*
 * Derives a factor for a loZ..hiZ range from height factors keyed by integer.
 */
using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    public interface IPreferredHeightsFactorCalculator
    {
        double CalculateHeightsFactor(
            double loZ,
            double hiZ,
            Dictionary<int, double> heightFactors);
    }
}
