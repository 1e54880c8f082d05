/*
 * Validates a route segment's endpoints. Start and End must both be present, and when both carry
 * positions they must be more than 1e-5 apart.
 */
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data.Result
{
    internal class RouteSegmentValidator : ModelMemberValidatorBase<IRouteSegment>
    {
        public RouteSegmentValidator(ModelValidationContext vc) : base(vc) { }

        protected override ValidationResultSet Validate(IRouteSegment model)
        {
            var vrs = new ValidationResultSet();

            var vr = ValidationResult.CreateByNullCheck(model.Start,
                ValidationResultCode.MissingValue, ValidationContext.PeekContextString("Start"));
            vrs.Add(vr);
            vr = ValidationResult.CreateByNullCheck(model.End,
             ValidationResultCode.MissingValue, ValidationContext.PeekContextString("End"));
            vrs.Add(vr);

            // Null-conditional access lets a missing endpoint skip the distance check instead of
            // throwing. Its MissingValue result was already added.
            var p0 = model.Start?.Position;
            var p1 = model.End?.Position;
            if (p0 != null && p1 != null)
            {
                var different = p0.Distance(p1) > 1e-5;
                // The same outcome is recorded once under Start and once under End, so each
                // endpoint's context shows the problem. For example, positions 1e-6 apart produce
                // two EqualValues failures.
                vr = ValidationResult.CreateByBoolean(different, ValidationResultCode.EqualValues,
                 ValidationContext.PeekContextString("Start"));
                vrs.Add(vr);
                vr = ValidationResult.CreateByBoolean(different, ValidationResultCode.EqualValues,
                 ValidationContext.PeekContextString("End"));
                vrs.Add(vr);
            }

            return vrs;
        }
    }
}
