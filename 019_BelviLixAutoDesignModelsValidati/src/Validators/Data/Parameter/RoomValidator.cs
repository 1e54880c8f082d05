/*
 * Checks a room the same way obstacles are checked. Its type is compared with RoomType.None, then
 * its labels and geometry are checked through ValidateLabels and ValidateGeometry, and each step
 * adds one result to the set.
 */
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data.Parameter;

internal class RoomValidator : ModelMemberValidatorBase<IRoom>
{
    public RoomValidator(ModelValidationContext vc) : base(vc)
    {
    }
    
    protected override ValidationResultSet Validate(IRoom model)
    {
        var set = new ValidationResultSet();

        var result = ValidationResult.CreateByInEquality<RoomType>(RoomType.None, model.Type,
            ValidationResultCode.InvalidValue, ValidationContext.PeekContextString(nameof(IRoom.Type)));
        set.Add(result);

        result = this.ValidateLabels(model);
        set.Add(result);

        result = this.ValidateGeometry(model);
        set.Add(result);
        
        return set;
    }
}
