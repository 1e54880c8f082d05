/*
 * Checks the sound-power rows of an air device. Every call reports Lw band values outside 0 to 99.
 * Adjustable devices also get a check that the first two rows carry the minimum and maximum
 * fan-speed values and that there are no more than two rows. Throughout, -999 marks an empty cell,
 * and errors are keyed by counters rather than by list positions.
 */
using System.Collections.Generic;
using RenroTo.Models.OverridedMagiQpd;
using MCDatabaseValidator.Models;
using static MCDatabaseValidator.ValidatorEnums;

namespace MCDatabaseValidator.Validators
{
    public static class QvDpLwPointAttenuationValidator
    {

        /// <summary>
        /// Validates QvDpLwPoints and or attenuation values.
        /// </summary>
        public static List<ValidationItem> ValidateQvDpLwPointAttenuation(List<QvDpLwPointsGeneral> lwpoints, float minimum, float maximum, bool isAdjustable)
        {
            var validations = new List<ValidationItem>();
            validations.Add(ValidateForSoundLevelOutOfRange(lwpoints));
            if (isAdjustable)
            {
                validations.Add(ValidateForAdjustmentValues(lwpoints, minimum, maximum));
            }

            return validations;
        }

        /// <summary>
        /// Check if any of the Lw values goes below 0 or above 99.
        /// </summary>
        public static ValidationItem ValidateForSoundLevelOutOfRange(List<QvDpLwPointsGeneral> lwpoints)
        {
            var errorDictionary = new Dictionary<int, ErrorMessage>();
            var index = 0;
            // Rows whose fan speed, Dp and Qv are all -999 are skipped and do not advance index,
            // so keys count only the non-empty rows, in order.
            foreach (var lwpoint in lwpoints)
            {
                // -999 is used as a placeholder for empty values.
                if (lwpoint.FanSpeedAsFloat != -999f || lwpoint.DpAsFloat != -999f ||
                    lwpoint.QvAsFloat != -999f)
                {
                    // Each of the eight bands is ignored when it is -999 and must otherwise lie in
                    // 0 to 99 inclusive. A row gets a single error however many bands fail. For
                    // example, an Lw63 of 100 fails, while an Lw63 of -999 passes.
                    if ((lwpoint.Lw63AsLong != -999 && (lwpoint.Lw63AsLong < 0 || lwpoint.Lw63AsLong > 99)) ||
                    (lwpoint.Lw125AsLong != -999 && (lwpoint.Lw125AsLong < 0 || lwpoint.Lw125AsLong > 99)) ||
                    (lwpoint.Lw250AsLong != -999 && (lwpoint.Lw250AsLong < 0 || lwpoint.Lw250AsLong > 99)) ||
                    (lwpoint.Lw500AsLong != -999 && (lwpoint.Lw500AsLong < 0 || lwpoint.Lw500AsLong > 99)) ||
                    (lwpoint.Lw1000AsLong != -999 && (lwpoint.Lw1000AsLong < 0 || lwpoint.Lw1000AsLong > 99)) ||
                    (lwpoint.Lw2000AsLong != -999 && (lwpoint.Lw2000AsLong < 0 || lwpoint.Lw2000AsLong > 99)) ||
                    (lwpoint.Lw4000AsLong != -999 && (lwpoint.Lw4000AsLong < 0 || lwpoint.Lw4000AsLong > 99)) ||
                    (lwpoint.Lw8000AsLong != -999 && (lwpoint.Lw8000AsLong < 0 || lwpoint.Lw8000AsLong > 99)))
                    {
                        errorDictionary.Add(index, ErrorMessage.ValueForSoundLevelOutOfRange99);
                    }

                    index += 1;
                }
            }

            return new ValidationItem(ValidationTarget.SoundLevelOutOfRange, "aDLw")
            { RowErrorMessageDictionary = errorDictionary };
        }

        /// <summary>
        /// Validates that there are either 1 or 2 values for adjustment or attenuation.
        /// </summary>
        public static ValidationItem ValidateForAdjustmentValues(List<QvDpLwPointsGeneral> lwpoints, float minimum, float maximum)
        {
            var errorDictionary = new Dictionary<int, ErrorMessage>();
            var index = 0;
            if (lwpoints.Count > 1)
            {
                // Only the first two rows are looked at, using exact float comparison. Fan speeds
                // 0.5 and 1.0, with minimum 0.5 and maximum 1.0, pass. Fan speeds 0.5 and 0.7 add
                // MaxAttAdjustmentValueMissing under key 0. A single row skips both checks.
                if (lwpoints[0].FanSpeedAsFloat != minimum && lwpoints[1].FanSpeedAsFloat != minimum)
                {
                    errorDictionary.Add(index, ErrorMessage.MinAttAdjustmentValueMissing);
                    index += 1;
                }

                if (lwpoints[0].FanSpeedAsFloat != maximum && lwpoints[1].FanSpeedAsFloat != maximum)
                {
                    errorDictionary.Add(index, ErrorMessage.MaxAttAdjustmentValueMissing);
                    index += 1;
                }
            }

            // This is tested apart from the minimum and maximum checks, so a list of three or more
            // rows can carry up to three entries, keyed 0 to 2.
            if (lwpoints.Count > 2)
            {
                errorDictionary.Add(index, ErrorMessage.MaxTwoAttenuationRowsAllowed);
            }

            return new ValidationItem(ValidationTarget.AttenuationAdjustment, "aDLw")
            { RowErrorMessageDictionary = errorDictionary };
        }
    }
}
