/*
 * Requires a parameter's Options and Space to be non-null and always adds one result for each,
 * recording success too.
 */
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators
{
    public class MADParameterValidator : ModelMemberValidatorBase<MADParameter>
    {
        public MADParameterValidator(ModelValidationContext vc) : base(vc) { }

        protected override ValidationResultSet Validate(MADParameter model)
        {
            var vrs = new ValidationResultSet();
            // Neither check stops the other, so two missing values are reported together.
            var vr = ValidationResult.CreateByBoolean(model.Options != null, ValidationResultCode.MissingValue, ValidationContext.PeekContextString("Options"));
            vrs.Add(vr);
            vr = ValidationResult.CreateByBoolean(model.Space != null, ValidationResultCode.MissingValue, ValidationContext.PeekContextString("Space"));
            vrs.Add(vr);
            return vrs;
        }
    }
}
