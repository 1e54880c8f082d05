/*
 * Checks design options on three points: a country code must be present, the design domain is
 * compared with DesignDomain.None, and the routing timeout may not be negative.
 */
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data.Parameter;

internal class OptionsValidator : ModelMemberValidatorBase<IOptions>
{
    public OptionsValidator(ModelValidationContext vc) : base(vc)
    {
    }
    
    protected override ValidationResultSet Validate(IOptions model)
    {
        var set = new ValidationResultSet();

        // string.IsNullOrEmpty treats null and an empty string alike, so either is reported as
        // MissingValue. A code made only of whitespace passes this check.
        var result = ValidationResult.CreateByBoolean(!string.IsNullOrEmpty(model.CountryCode), ValidationResultCode.MissingValue,
            ValidationContext.PeekContextString(nameof(IOptions.CountryCode)));
        set.Add(result);
        
        result = ValidationResult.CreateByInEquality(DesignDomain.None, model.DesignDomain, ValidationResultCode.InvalidValue,
            ValidationContext.PeekContextString(nameof(IOptions.DesignDomain)));
        set.Add(result);

        // A timeout of 0 passes; only values below zero produce NegativeValueNotAllowed.
        result = ValidationResult.CreateByBoolean(model.RoutingTimeoutMs >= 0, ValidationResultCode.NegativeValueNotAllowed,
            ValidationContext.PeekContextString(nameof(IOptions.RoutingTimeoutMs)));
        set.Add(result);
        
        return set;
    }
}
