// The results a validator reports: which check (ValidationTarget) and which fault (ErrorMessage).
namespace MCDatabaseValidator
{
    public static class ValidatorEnums
    {
        /// <summary>
        /// NoErrors is 0, the enum's default, so an ErrorMessage that was never assigned reads as
        /// no fault.
        /// </summary>
        public enum ErrorMessage
        {
            NoErrors = 0,
            /// <summary>
            /// None has the same value as NoErrors, so testing against either gives the same
            /// result.
            /// </summary>
            None = NoErrors,
            /// <summary>
            /// The members from here on take 1, 2, 3… in listed order. Inserting or reordering a
            /// member renumbers all those after it, which matters wherever the numbers are kept
            /// instead of the names.
            /// </summary>
            AdjustmentValuesMustBeInAscendingOrDescendingOrder,
            AtLeastThreeValuePairsNeeded,
            AtLeastTwoFanSpeedsNeeded,
            AtLeastTwoValuePairsNeeded,
            CurveMustHaveNonEqualFlowRatesAtZeroPressure,
            FanSpeedMissingInKoctTable,
            HighestFlowMustEqualQvMax,
            LowestFlowMustEqualQvMin,
            LwValueMustIncrease,
            MaxAdjustmentValueMissing,
            MaxAttAdjustmentValueMissing,
            MaxTwoAttenuationRowsAllowed,
            MinAdjustmentValueMissing,
            MinAttAdjustmentValueMissing,
            MinLargerThanMax,
            MinMaxEqual,
            PressureLossValuesCannotBeEqual,
            SoundDataForEveryFanSpeedRequired,
            StaticPressureMustBeLargerThanDynamic,
            TwoEqualAdjustmentValuesAreNotAllowed,
            TwoEqualFlowValuesAreNotAllowed,
            TwoPressureLossPointsRequired,
            ValueForSoundLevelOutOfRange,
            ValueForSoundLevelOutOfRange99,
            ValueIsNegative,
            ValueIsZero,
            ValueOutOfRange,
            ValueOutOfRange0To360,
            ValueOutOfRange1To350,
        }

        /// <summary>
        /// The members are numbered from 0 in listed order, so an unset target reads as
        /// AscDescAdjustmentFlow. Inserting or reordering a member shifts the numbers of those
        /// after it. GeneralValidations reports under Zero and Negative.
        /// </summary>
        public enum ValidationTarget
        {
            AscDescAdjustmentFlow,
            AtleastTwoPressurePoints,
            AttenuationAdjustment,
            Dp,
            EqaulAdjustment,
            EqualFlow,
            EqualPressureValue,
            FanSpeedMissing,
            FlowMax,
            FlowMin,
            IncreasingLwFlow,
            IncreasingLwPressure,
            MinMaxAirFlows,
            MinimumFanSpeedValues,
            MinimumValuePairs,
            Negative,
            OutOfRange,
            OutOfRange0To360,
            OutOfRange1To350,
            PressureMax,
            PressureMin,
            Qv,
            SoundDataMissing,
            SoundDataMissingForMaxMinPressure,
            SoundLevelOutOfRange,
            StaticPressure,
            Zero,
        }
    }
}
