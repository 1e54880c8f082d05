/*
 * Checks a space on three points: the obstacle and room collections must be present, the room
 * collection must hold at least one room, and the cold-area width must not be negative.
 */
using System.Linq;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data.Parameter;

internal class SpaceValidator : ModelMemberValidatorBase<ISpace>
{
    public SpaceValidator(ModelValidationContext vc) : base(vc)
    {
    }
    
    protected override ValidationResultSet Validate(ISpace model)
    {
        var set = new ValidationResultSet();

        var result = ValidationResult.CreateByBoolean(model.Obstacles != null, ValidationResultCode.MissingValue,
            ValidationContext.PeekContextString(nameof(ISpace.Obstacles)));
        set.Add(result);

        result = ValidationResult.CreateByBoolean(model.Rooms != null, ValidationResultCode.MissingValue,
            ValidationContext.PeekContextString(nameof(ISpace.Rooms)));
        set.Add(result);
        
        // Obstacles may be an empty list, but Rooms may not. A null Rooms makes this condition
        // false through '?? false', so it is reported under both MissingValue and EmptyList.
        result = ValidationResult.CreateByBoolean(model.Rooms?.Any() ?? false,
            ValidationResultCode.EmptyList, ValidationContext.PeekContextString(nameof(ISpace.Rooms)));
        set.Add(result);

        // A width of 0 is accepted.
        result = ValidationResult.CreateByBoolean(model.ColdAreaWidth >= 0, ValidationResultCode.NegativeValueNotAllowed,
            ValidationContext.PeekContextString(nameof(ISpace.ColdAreaWidth)));
        set.Add(result);

        return set;
    }
}
