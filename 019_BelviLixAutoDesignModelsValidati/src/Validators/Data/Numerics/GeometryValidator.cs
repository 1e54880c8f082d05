/*
 * Checks a geometry wrapper in two steps: its Type is compared with GeometryType.None, and its
 * Data must not be null. Each check adds its own result to the returned set.
 */
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data.Numerics;

public class GeometryValidator : ModelMemberValidatorBase<IGeometry>
{
    public GeometryValidator(ModelValidationContext vc) : base(vc)
    {
    }
    
    protected override ValidationResultSet Validate(IGeometry model)
    {
        var set = new ValidationResultSet();

        var result = ValidationResult.CreateByInEquality(GeometryType.None, model.Type, ValidationResultCode.InvalidValue,
            ValidationContext.PeekContextString(nameof(IGeometry.Type)));
        set.Add(result);
        
        // Only the presence of Data is checked here; its contents are not inspected by this
        // method.
        result = ValidationResult.CreateByBoolean(model.Data != null, ValidationResultCode.MissingValue, 
            ValidationContext.PeekContextString(nameof(IGeometry.Data)));
        set.Add(result);
        
        return set;
    }
}
