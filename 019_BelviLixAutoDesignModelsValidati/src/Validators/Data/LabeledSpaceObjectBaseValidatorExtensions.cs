/*
 * Checks a space object's geometry in three steps: it must exist, its Type must be Extrusion, and
 * its Data must be set. Each step returns as soon as it fails, so exactly one result comes back.
 */
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data
{
    public static class LabeledSpaceObjectBaseValidatorExtensions
    {
        public static ValidationResult ValidateGeometry<TModel>(this ModelMemberValidatorBase<TModel> validator, TModel model)
            where TModel : class, ISpaceObjectBase
        {
            var vr = ValidationResult.CreateByBoolean(model.Geometry != null, ValidationResultCode.MissingValue,
                validator.ValidationContext.PeekContextString("Geometry"));
            // Returning here also keeps the later steps from dereferencing a null Geometry.
            if (vr.Code != ValidationResultCode.Success)
            {
                return vr;
            }
            // Only extrusion geometry is accepted.
            vr = ValidationResult.CreateByEquality(GeometryType.Extrusion, model.Geometry.Type,
                ValidationResultCode.InvalidValue, validator.ValidationContext.PeekContextString("Geometry.Type"));

            // A non-extrusion geometry is reported as InvalidValue without its Data being checked.
            if (vr.Code != ValidationResultCode.Success)
            {
                return vr;
            }
            vr = ValidationResult.CreateByBoolean(model.Geometry.Data != null, ValidationResultCode.MissingValue,
                validator.ValidationContext.PeekContextString("Geometry.Data"));

            return vr;
        }
    }
}
