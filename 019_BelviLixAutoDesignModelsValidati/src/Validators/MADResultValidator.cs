/*
 * Checks a result object for MetaData and Solutions and adds one result for each.
 */
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators
{
    public class MADResultValidator : ModelMemberValidatorBase<MADResult>
    {
        public MADResultValidator(ModelValidationContext vc) : base(vc) { }

        protected override ValidationResultSet Validate(MADResult model)
        {
            var vrs = new ValidationResultSet();

            // MetaData passes true as the final flag and Solutions passes false, so a missing
            // MetaData is reported differently from missing Solutions.
            var vr = ValidationResult.CreateByBoolean(model.MetaData != null, ValidationResultCode.MissingValue, 
                ValidationContext.PeekContextString("MetaData"), true);
            vrs.Add(vr);
            vr = ValidationResult.CreateByBoolean(model.Solutions != null, 
                ValidationResultCode.MissingValue, ValidationContext.PeekContextString("Solutions"), false);
            vrs.Add(vr);
            return vrs;
        }

    }
}
