/*
 * Range-checks three solution metrics. Score and Coverage are always checked, and
 * MLConfidenceLevel only when MLEnabled is true. Each must lie in [0, 1], with values outside that
 * range producing NegativeValueNotAllowed or InvalidValue. Values inside the range get further
 * LowValue checks, most of them warnings.
 */
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data.Result
{
    internal class RoutingSolutionMetaDataValidator : ModelMemberValidatorBase<IRoutingSolutionMetaData>
    {
        public RoutingSolutionMetaDataValidator(ModelValidationContext vc) : base(vc) { }

        protected override ValidationResultSet Validate(IRoutingSolutionMetaData model)
        {
            var vrs = new ValidationResultSet();
            var geZero = model.Score >= 0;
            var vr = ValidationResult.CreateByBoolean(geZero,
                ValidationResultCode.NegativeValueNotAllowed, ValidationContext.PeekContextString("Score"));
            vrs.Add(vr);
            var leOne = model.Score <= 1;
            vr = ValidationResult.CreateByBoolean(leOne,
                ValidationResultCode.InvalidValue, ValidationContext.PeekContextString("Score"));
            vrs.Add(vr);
            // The quality checks run only for an in-range Score. Exactly 0 fails as LowValue, and
            // a positive score below 0.7 adds a LowValue warning. For example, 0.5 passes both
            // range checks and the zero check, then gets the warning.
            if (leOne && geZero)
            {
                var gtZero = model.Score > 0f;
                vr = ValidationResult.CreateByBoolean(gtZero,
                    ValidationResultCode.LowValue, ValidationContext.PeekContextString("Score"));
                vrs.Add(vr);
                // A zero score has already failed, so the 0.7 warning is not added on top of it.
                if (gtZero)
                {
                    vr = ValidationResult.CreateByBoolean(model.Score >= 0.7,
                      ValidationResultCode.LowValue, ValidationContext.PeekContextString("Score"), true);
                    vrs.Add(vr);
                }
            }

            // Only a true MLEnabled triggers the confidence checks. Otherwise MLConfidenceLevel is
            // ignored entirely.
            if (model.MLEnabled == true)
            {
                geZero = model.MLConfidenceLevel >= 0f;
                vr = ValidationResult.CreateByBoolean(geZero,
                    ValidationResultCode.NegativeValueNotAllowed, ValidationContext.PeekContextString("MLConfidenceLevel"));
                vrs.Add(vr);
                leOne = model.MLConfidenceLevel <= 1f;
                vr = ValidationResult.CreateByBoolean(leOne,
                    ValidationResultCode.InvalidValue, ValidationContext.PeekContextString("MLConfidenceLevel"));
                vrs.Add(vr);
                if (leOne && geZero)
                {
                    // In-range confidence below 0.5 yields a warning rather than an error.
                    vr = ValidationResult.CreateByBoolean(model.MLConfidenceLevel >= 0.5f,
                      ValidationResultCode.LowValue, ValidationContext.PeekContextString("MLConfidenceLevel"), true);
                    vrs.Add(vr);
                }
            }
            geZero = model.Coverage >= 0f;
            vr = ValidationResult.CreateByBoolean(geZero,
                ValidationResultCode.NegativeValueNotAllowed, ValidationContext.PeekContextString("Coverage"));
            vrs.Add(vr);
            vr = ValidationResult.CreateByBoolean(model.Coverage <= 1f,
                ValidationResultCode.InvalidValue, ValidationContext.PeekContextString("Coverage"));
            vrs.Add(vr);
            // Coverage at or below 0.0001, including zero, gets no low-coverage result. Above
            // that, values under 0.8 are warned, so 0.5 warns and 0.9 passes.
            if (model.Coverage > 0.0001)
            {
                vr = ValidationResult.CreateByBoolean(!(model.Coverage < .8f),
                   ValidationResultCode.LowValue, ValidationContext.PeekContextString("Coverage"), true);
                vrs.Add(vr);
            }
            return vrs;
        }
    }
}
