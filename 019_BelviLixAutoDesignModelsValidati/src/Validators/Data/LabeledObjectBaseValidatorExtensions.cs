/*
 * Adds a label check usable from any member validator. The model needs a non-empty Id and then a
 * non-empty Description, and only the first failure is returned.
 */
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data
{
    public static class LabeledObjectBaseValidatorExtensions
    {
        public static ValidationResult ValidateLabels<TModel>(this ModelMemberValidatorBase<TModel> validator, TModel model)
            where TModel : class, ILabeledObjectBase
        {
            var vr = ValidationResult.CreateByBoolean(!string.IsNullOrEmpty(model.Id),
                ValidationResultCode.MissingValue, validator.ValidationContext.PeekContextString("Id"));
            // Stopping at a missing Id means the Description result is not reported as well.
            if (vr.Code != ValidationResultCode.Success)
            {
                return vr;
            }

            vr = ValidationResult.CreateByBoolean(!string.IsNullOrEmpty(model.Description),
                ValidationResultCode.MissingValue, validator.ValidationContext.PeekContextString("Description"));
            return vr;
        }
    }
}
