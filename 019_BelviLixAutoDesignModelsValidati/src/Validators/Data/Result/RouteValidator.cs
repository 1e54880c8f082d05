/*
 * Checks a route's summary fields and always returns four results. ConnectionType and RouteType
 * must be set (warnings only), Length must not be negative, and Segments must be non-empty
 * (warning).
 */
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data.Result
{
    internal class RouteValidator : ModelMemberValidatorBase<IRoute>
    {
        public RouteValidator(ModelValidationContext vc) : base(vc) { }

        protected override ValidationResultSet Validate(IRoute model)
        {
            var vrs = new ValidationResultSet();
            // Unset (None) connection and route types are warnings only.
            var vr = ValidationResult.CreateByInEquality(ConnectionType.None, model.ConnectionType,
                 ValidationResultCode.InvalidValue, ValidationContext.PeekContextString("ConnectionType"), true);
            vrs.Add(vr);
            vr = ValidationResult.CreateByInEquality(RouteType.None, model.RouteType,
                 ValidationResultCode.InvalidValue, ValidationContext.PeekContextString("RouteType"), true);
            vrs.Add(vr);
            // A zero length passes, and only values below zero fail.
            vr = ValidationResult.CreateByBoolean(model.Length >= 0,
                ValidationResultCode.NegativeValueNotAllowed, ValidationContext.PeekContextString("Length"));
            vrs.Add(vr);
            // A null Segments list is treated the same as an empty one.
            vr = ValidationResult.CreateByBoolean(model.Segments?.Any() ?? false,
                ValidationResultCode.EmptyList, ValidationContext.PeekContextString("Segments"), true);
            vrs.Add(vr);
            return vrs;
        }
    }
}
