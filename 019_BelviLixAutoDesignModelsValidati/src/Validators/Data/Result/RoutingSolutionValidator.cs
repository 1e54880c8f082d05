/*
 * Checks a routing solution: missing or empty Routes and missing MetaData are warnings. When both
 * exist and PreferredMaxRouteLength is positive, each route longer than that limit adds its own
 * ValueOutOfRange warning.
 */
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data.Result
{
    internal class RoutingSolutionValidator : ModelMemberValidatorBase<IRoutingSolution>
    {
        public RoutingSolutionValidator(ModelValidationContext vc) : base(vc) { }

        protected override ValidationResultSet Validate(IRoutingSolution model)
        {
            var vrs = new ValidationResultSet();
            var vr = ValidationResult.CreateByBoolean(model.Routes?.Any() ?? false,
                ValidationResultCode.EmptyList, ValidationContext.PeekContextString("Routes"), true);
            vrs.Add(vr);
            vr = ValidationResult.CreateByNullCheck(model.MetaData,
                ValidationResultCode.MissingValue, ValidationContext.PeekContextString("MetaData"), true);
            vrs.Add(vr);
            if (model.MetaData != null && model.Routes?.Any() == true)
            {
                // A limit of zero or below disables the per-route length check.
                if (model.MetaData.PreferredMaxRouteLength > 0)
                {
                    // Each route is paired with its 0-based position so every warning's context is
                    // built with the index of the offending route.
                    model.Routes.Select((r, i) => (Route: r, Index: i))
                        .Where(ri => ri.Route.Length > model.MetaData.PreferredMaxRouteLength)
                        .Select(ri => 
                            ValidationResult.CreateByBoolean(false, ValidationResultCode.ValueOutOfRange, 
                            ValidationContext.PeekContextString("Routes", true, ri.Index.ToString()), true)).ToList()
                        .ForEach(valRes => vrs.Add(valRes));
                }
            }
            return vrs;
        }
    }
}
