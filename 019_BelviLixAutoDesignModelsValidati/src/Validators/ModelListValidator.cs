/*
 * Applies one item validator to each non-null element of a collection. While an element is
 * checked, the shared validation context is tagged with that element's index. Input that is not
 * enumerable yields an empty set.
 */
using BelviLix.AutoDesign.Models.Validation.Validators.Interfaces;
using System.Collections;

namespace BelviLix.AutoDesign.Models.Validation.Validators
{
    public class ModelListValidator : IModelValidator
    {
        private IModelValidator validator;
        private Type modelType;

        public ModelListValidator(IModelValidator validator, Type modelType)
        {
            this.validator = validator;
            this.modelType = modelType;
        }

        public virtual ModelValidationContext ValidationContext => validator?.ValidationContext;

        public virtual ValidationResultSet Validate(object model)
        {
            var vrs = new ValidationResultSet();
            if (model is IEnumerable en)
            {
                var sources = en.Cast<object>();
                try
                {
                    // Null elements are skipped but still take up an index, so indices match
                    // positions in the source.
                    for (int i = 0; i < sources.Count(); i++)
                    {
                        var item = sources.ElementAt(i);
                        if (item != null)
                        {
                            ValidationContext.SetIndexForCurrent(i.ToString());
                            vrs.AddRange(validator.Validate(item));
                        }
                    }
                }
                finally
                {
                    // Clearing in finally means an exception from the item validator cannot leave
                    // a stale index in the shared context.
                    ValidationContext.ClearIndexForCurrent();
                }
            }
            return vrs;
        }
    }
}
