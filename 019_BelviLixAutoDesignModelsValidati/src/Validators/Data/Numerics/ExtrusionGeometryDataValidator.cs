/*
 * Checks extrusion geometry data with three independent tests: the geometry type, whether an
 * outline is present, and the height. Each test runs regardless of the earlier outcomes, and its
 * result is added to the same set.
 */
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data.Numerics;

public class ExtrusionGeometryDataValidator : ModelMemberValidatorBase<IExtrusionGeometryData>
{
    public ExtrusionGeometryDataValidator(ModelValidationContext vc) : base(vc)
    {
    }
    
    protected override ValidationResultSet Validate(IExtrusionGeometryData model)
    {
        var set = new ValidationResultSet();

        // This uses CreateByEquality with the fixed expected value GeometryType.Extrusion, where
        // the other type checks use CreateByInEquality against a None value. The label comes from
        // the IGeometryData member name.
        var result = ValidationResult.CreateByEquality(GeometryType.Extrusion, model.Type, ValidationResultCode.InvalidValue, 
            ValidationContext.PeekContextString(nameof(IGeometryData.Type)));
        set.Add(result);
    
        result = ValidationResult.CreateByBoolean(model.Outline != null, ValidationResultCode.MissingValue,
            ValidationContext.PeekContextString(nameof(IExtrusionGeometryData.Outline)));
        set.Add(result);
        
        // Height must be strictly positive, so a height of 0 yields InvalidValue, as does any
        // negative height.
        result = ValidationResult.CreateByBoolean(model.Height > 0, ValidationResultCode.InvalidValue,
            ValidationContext.PeekContextString(nameof(IExtrusionGeometryData.Height)));
        set.Add(result);

        return set;
    }
}
