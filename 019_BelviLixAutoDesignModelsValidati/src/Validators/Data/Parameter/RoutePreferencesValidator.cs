/*
 * Returns a new, empty result set for any route preferences model. No member of the model is read,
 * so this validator adds no result.
 */
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data.Parameter;

internal class RoutePreferencesValidator : ModelMemberValidatorBase<IRoutePreferences>
{
    public RoutePreferencesValidator(ModelValidationContext vc) : base(vc)
    {
    }
    
    protected override ValidationResultSet Validate(IRoutePreferences model)
    {
        return new ValidationResultSet();
    }
}
