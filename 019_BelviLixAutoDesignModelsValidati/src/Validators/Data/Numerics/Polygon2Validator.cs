/*
 * Checks that a 2D polygon has a vertex collection and that the collection is non-empty. Both
 * outcomes are labeled with the Vertices context.
 */
using System.Linq;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data.Numerics;

public class Polygon2Validator : ModelMemberValidatorBase<IPolygon2>
{
    public Polygon2Validator(ModelValidationContext vc) : base(vc)
    {
    }

    protected override ValidationResultSet Validate(IPolygon2 model)
    {
        var set = new ValidationResultSet();
        var result = ValidationResult.CreateByBoolean(model.Vertices != null, ValidationResultCode.MissingValue,
            ValidationContext.PeekContextString(nameof(IPolygon2.Vertices)));
        set.Add(result);
        
        // The null-conditional with '?? false' keeps this line from throwing when Vertices is
        // null. In that case both conditions are false, so a null list is reported under
        // MissingValue and EmptyList.
        result = ValidationResult.CreateByBoolean(model.Vertices?.Any() ?? false, ValidationResultCode.EmptyList,
            ValidationContext.PeekContextString(nameof(IPolygon2.Vertices)));
        set.Add(result);
        
        return set;
    }
}
