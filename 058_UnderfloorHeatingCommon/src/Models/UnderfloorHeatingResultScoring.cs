using System.ComponentModel;
using System.Runtime.CompilerServices;
using UnderfloorHeating.Common.Defaults;

namespace UnderfloorHeating.Common.Models
{
    /// <summary>
    /// Weights of the solution score (BranchAndBoundRoutePriceResult.CalculateScore); a change of
    /// any weight is announced so the solutions can be ranked again.
    /// </summary>
    public class UnderfloorHeatingResultScoring : INotifyPropertyChanged
    {
        private double _factorMultiplier = ResultScoringDefaults.FactorMultiplier;
        private double _turnCountFactor = ResultScoringDefaults.TurnCountFactor;
        private double _coverageFactor = ResultScoringDefaults.CoverageFactor;
        private double _externalWallAreaFactor = ResultScoringDefaults.ExternalWallAreaFactor;
        private double _patternFactor = ResultScoringDefaults.PatternFactor;
        private double _patternLayoutFactor = ResultScoringDefaults.PatternLayoutFactor;
        private double _returnRouteFactor = ResultScoringDefaults.ReturnRouteFactor;
        private double _uncoveredAreaNearExternalWallFactor = ResultScoringDefaults.UncoveredAreaNearExternalWallFactor;

        public double FactorMultiplier { get => _factorMultiplier; set => Set(ref _factorMultiplier, value); }

        public double TurnCountFactor { get => _turnCountFactor; set => Set(ref _turnCountFactor, value); }

        public double CoverageFactor { get => _coverageFactor; set => Set(ref _coverageFactor, value); }

        public double ExternalWallAreaFactor { get => _externalWallAreaFactor; set => Set(ref _externalWallAreaFactor, value); }

        public double PatternFactor { get => _patternFactor; set => Set(ref _patternFactor, value); }

        public double PatternLayoutFactor { get => _patternLayoutFactor; set => Set(ref _patternLayoutFactor, value); }

        /// <summary>
        /// Scales the score of a route whose return pipe cannot be routed.
        /// </summary>
        public double ReturnRouteFactor { get => _returnRouteFactor; set => Set(ref _returnRouteFactor, value); }

        /// <summary>
        /// Percentage by which an uncovered cell next to an external wall counts more than one far from it.
        /// </summary>
        public double UncoveredAreaNearExternalWallFactor { get => _uncoveredAreaNearExternalWallFactor; set => Set(ref _uncoveredAreaNearExternalWallFactor, value); }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set(ref double field, double value, [CallerMemberName] string propertyName = null)
        {
            if (field.Equals(value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
