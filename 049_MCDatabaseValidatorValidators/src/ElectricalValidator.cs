using System.Collections.Generic;
using RenroTo.Models.OverridedMagiQpd;
using MCDatabaseValidator.Models;
using static MCDatabaseValidator.ValidatorEnums;

namespace MCDatabaseValidator.Validators
{
    /// <summary>
    /// Range checks for operating-area and electrical settings; each returns an empty list when the
    /// value passes.
    /// </summary>
    public static class ElectricalValidator
    {
        /// <summary>
        /// Validates operational area type id to be between 0 and 3.
        /// </summary>
        public static ValidationItem ValidateOperationalAreaType(short operationalAreaType)
        {
            var errors = new List<ErrorMessage>();

            // Bounds are inclusive, so 0 and 3 pass.
            if (operationalAreaType < 0 || operationalAreaType > 3)
            {
                errors.Add(ErrorMessage.ValueOutOfRange);
            }

            return new ValidationItem(ValidationTarget.OutOfRange, "operAreaTypeId") { SimpleErrorMessageList = errors };
        }

        /// <summary>
        /// Validates count of phases to be between 0 and 3.
        /// </summary>
        public static ValidationItem ValidateCountOfPhases(short countOfPhases)
        {
            var errors = new List<ErrorMessage>();

            if (countOfPhases < 0 || countOfPhases > 3)
            {
                errors.Add(ErrorMessage.ValueOutOfRange);
            }

            // Reported under the same target as the operational area type, on its own field.
            return new ValidationItem(ValidationTarget.OutOfRange, "countOfPhases") { SimpleErrorMessageList = errors };
        }

        /// <summary>
        /// Validates angle to be between 1 and 350 degrees.
        /// </summary>
        public static ValidationItem ValidateAngelOutOfRange(float angle)
        {
            var errors = new List<ErrorMessage>();

            // Bounds are inclusive; 0.5 and 350.5 fail. A NaN angle compares false and passes.
            if (angle < 1 || angle > 350)
            {
                errors.Add(ErrorMessage.ValueOutOfRange1To350);
            }

            return new ValidationItem(ValidationTarget.OutOfRange1To350, "operAreaAngle") { SimpleErrorMessageList = errors };
        }

        /// <summary>
        /// Validates direction ot be between 0 and 360 degrees.
        /// </summary>
        public static ValidationItem ValidateDirectionOutOfRange(float direction)
        {
            var errors = new List<ErrorMessage>();

            // Both 0 and 360 pass; the field name matches the angle check.
            if (direction < 0 || direction > 360)
            {
                errors.Add(ErrorMessage.ValueOutOfRange0To360);
            }

            return new ValidationItem(ValidationTarget.OutOfRange0To360, "operAreaAngle") { SimpleErrorMessageList = errors };
        }
    }
}
