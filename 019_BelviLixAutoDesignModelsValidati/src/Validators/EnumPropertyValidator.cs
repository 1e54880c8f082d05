/*
 * Validates an enum property value against a fixed set of allowed values. It produces a single
 * result, which is InvalidValue when the value is not in the set.
 */
using BelviLix.AutoDesign.Models.Validation.Enums;
using BelviLix.AutoDesign.Models.Validation.Validators.Interfaces;

namespace BelviLix.AutoDesign.Models.Validation.Validators
{
    public class EnumPropertyValidator<TEnum> : IPropertyValueValidator<TEnum> where TEnum : Enum
    {
        private readonly IEnumerable<TEnum> validValues;

        public EnumPropertyValidator(IEnumerable<TEnum> validValues, ModelValidationContext vc)
        {
            // A null set rejects every value.
            this.validValues = validValues;
            ValidationContext = vc;
        }

        public virtual ModelValidationContext ValidationContext { get; private set; }

        public ValidationResultSet Validate(object value)
        {
            var vrs = new ValidationResultSet();
            // The object overload casts directly, so a value that is not a TEnum throws on the
            // cast.
            vrs.Add(Validate((TEnum)value));
            return vrs;
        }

        public ValidationResult Validate(TEnum value) =>
            ValidationResult.CreateByBoolean(validValues?.Contains(value) ?? false, ValidationResultCode.InvalidValue, ValidationContext.GetContextString());
    }
}
