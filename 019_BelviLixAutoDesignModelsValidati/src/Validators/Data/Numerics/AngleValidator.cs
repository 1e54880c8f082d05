/*
 * Checks an angle model's unit setting and returns the outcome as a result set holding one entry,
 * built by comparing the model's Units against AngleUnits.None.
 */
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data.Numerics;

public class AngleValidator : ModelMemberValidatorBase<IAngle>
{
    public AngleValidator(ModelValidationContext vc) : base(vc)
    {
    }
    
    protected override ValidationResultSet Validate(IAngle model)
    {
        var set = new ValidationResultSet();

        // Passing the Units member name to PeekContextString labels the result, so a report points
        // at this property.
        var result = ValidationResult.CreateByInEquality(AngleUnits.None, model.Units, ValidationResultCode.InvalidValue,
            ValidationContext.PeekContextString(nameof(IAngle.Units)));
        set.Add(result);
        
        return set;
    }
}
