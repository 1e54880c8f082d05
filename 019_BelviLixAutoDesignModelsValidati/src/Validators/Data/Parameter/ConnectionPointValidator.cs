/*
 * Checks a connection point in order: its type is compared with ConnectionType.None, Direction and
 * Position must be present, and Size is checked only when it is supplied. Each outcome is added to
 * one result set.
 */
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data.Parameter;

public class ConnectionPointValidator : ModelMemberValidatorBase<IConnectionPoint>
{
    public ConnectionPointValidator(ModelValidationContext vc) : base(vc)
    {
    }

    protected override ValidationResultSet Validate(IConnectionPoint model)
    {
        var set = new ValidationResultSet();

        // Type
        var result = ValidationResult.CreateByInEquality(ConnectionType.None, model.Type,
            ValidationResultCode.InvalidValue, ValidationContext.PeekContextString(nameof(IConnectionPoint.Type)));
        set.Add(result);
        
        // Direction
        result = ValidationResult.CreateByBoolean(model.Direction != null,
            ValidationResultCode.MissingValue, ValidationContext.PeekContextString(nameof(IRoutePoint.Direction)));
        set.Add(result);
        
        // Position
        result = ValidationResult.CreateByBoolean(model.Position != null,
            ValidationResultCode.MissingValue, ValidationContext.PeekContextString(nameof(IRoutePoint.Position)));
        set.Add(result);

        // Size (optional - if not null then x >= 0 && y >= 0)
        if (model.Size != null)
        {
            // Zero is allowed on both axes, so a size of (0, 5) passes, while (-1, 5) gives
            // InvalidValue. A null Size adds no result at all.
            result = ValidationResult.CreateByBoolean(model.Size.X >= 0 && model.Size.Y >= 0,
                ValidationResultCode.InvalidValue, ValidationContext.PeekContextString(nameof(IRoutePoint.Size)));
            set.Add(result);
        }

        return set;
    }
}
