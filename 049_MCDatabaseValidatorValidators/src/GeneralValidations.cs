// The single-value checks that the validators share: a value must not be zero, or must not be negative.
using static MCDatabaseValidator.ValidatorEnums;

namespace MCDatabaseValidator.Models
{
    public static class GeneralValidations
    {
        public static ValidationItem ValidateForZero(float value, string fieldName)
        {
            return new ValidationItem(ValidationTarget.Zero, fieldName)
            {
                SimpleErrorMessage = value == 0 ? ErrorMessage.ValueIsZero : ErrorMessage.NoErrors
            };
        }

        public static ValidationItem ValidateForNegativeValue(float value, string fieldName)
        {
            return new ValidationItem(ValidationTarget.Negative, fieldName)
            {
                SimpleErrorMessage = value < 0 ? ErrorMessage.ValueIsNegative : ErrorMessage.NoErrors
            };
        }
    }
}
