/*
 * Checks route options. The start list must exist, the route configuration type is compared with
 * RouteConfigurationType.None, and wall clearance, both spacings and the maximum route length must
 * not be negative. The denser-pattern spacing must also be no larger than the regular segment
 * spacing. All checks run and add their results to one set.
 */
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data.Parameter;

internal class RouteOptionsValidator : ModelMemberValidatorBase<IRouteOptions>
{
    public RouteOptionsValidator(ModelValidationContext vc) : base(vc)
    {
    }

    protected override ValidationResultSet Validate(IRouteOptions model)
    {
        var set = new ValidationResultSet();

        var result = ValidationResult.CreateByBoolean(model.StartList != null, ValidationResultCode.MissingValue,
            ValidationContext.PeekContextString(nameof(IRouteOptions.StartList)));
        set.Add(result);

        result = ValidationResult.CreateByInEquality(RouteConfigurationType.None, model.RouteConfigurationType, ValidationResultCode.InvalidValue,
            ValidationContext.PeekContextString(nameof(IRouteOptions.RouteConfigurationType)));
        set.Add(result);
        
        // Each of these sign checks accepts zero; only a strictly negative value yields
        // NegativeValueNotAllowed.
        result = ValidationResult.CreateByBoolean(model.WallClearance >= 0, ValidationResultCode.NegativeValueNotAllowed,
            ValidationContext.PeekContextString(nameof(IRouteOptions.WallClearance)));
        set.Add(result);

        result = ValidationResult.CreateByBoolean(model.DenserPatternSegmentSpacing >= 0, ValidationResultCode.NegativeValueNotAllowed,
            ValidationContext.PeekContextString(nameof(IRouteOptions.DenserPatternSegmentSpacing)));
        set.Add(result);

        result = ValidationResult.CreateByBoolean(model.SegmentSpacing >= 0, ValidationResultCode.NegativeValueNotAllowed,
            ValidationContext.PeekContextString(nameof(IRouteOptions.SegmentSpacing)));
        set.Add(result);
        
        // This check is written as a difference. SegmentSpacing 200 with
        // DenserPatternSegmentSpacing 150 gives 50 and passes; 150 with 200 gives -50 and yields
        // InvalidValue; equal spacings give 0 and pass. A failure is labeled with the denser
        // spacing's name.
        result = ValidationResult.CreateByBoolean(model.SegmentSpacing - model.DenserPatternSegmentSpacing >= 0,
            ValidationResultCode.InvalidValue,
            ValidationContext.PeekContextString(nameof(IRouteOptions.DenserPatternSegmentSpacing)));
        set.Add(result);

        result = ValidationResult.CreateByBoolean(model.MaxRouteLength >= 0, ValidationResultCode.NegativeValueNotAllowed,
            ValidationContext.PeekContextString(nameof(IRouteOptions.MaxRouteLength)));
        set.Add(result);

        return set;
    }
}
