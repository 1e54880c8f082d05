/*
 * Checks an obstacle's type against ObstacleType.None, then hands the label and geometry checks to
 * ValidateLabels and ValidateGeometry. Each returned result is added to one set.
 */
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data.Parameter;

internal class ObstacleValidator : ModelMemberValidatorBase<IObstacle>
{
    public ObstacleValidator(ModelValidationContext vc) : base(vc)
    {
    }

    protected override ValidationResultSet Validate(IObstacle model)
    {
        var set = new ValidationResultSet();

        var result = ValidationResult.CreateByInEquality<ObstacleType>(ObstacleType.None, model.Type,
            ValidationResultCode.InvalidValue,
            ValidationContext.PeekContextString(nameof(IObstacle.Type)));
        set.Add(result);

        // ValidateLabels and ValidateGeometry receive the whole obstacle and run even when the
        // type check above does not pass.
        result = this.ValidateLabels(model);
        set.Add(result);

        result = this.ValidateGeometry(model);
        set.Add(result);

        return set;
    }
}
