/*
 * Base for typed model validators. The public Validate checks the argument's type, runs the
 * subclass's own checks, then runs the property validations registered in the context. When
 * RecursiveValidation is on, it also validates each non-null public property with the validator
 * that ValidatorManager finds for the property's declared type. Each property step pushes the
 * property name onto the shared context and pops it afterwards, so nested results carry a path.
 */
using BelviLix.AutoDesign.Models.Validation.Validators.Interfaces;
using System.Reflection;

namespace BelviLix.AutoDesign.Models.Validation.Validators
{
    public abstract class ModelMemberValidatorBase<TModel> : IModelValidator where TModel : class
    {
        protected abstract ValidationResultSet Validate(TModel model);

        protected ModelMemberValidatorBase(ModelValidationContext vc)
        {
            ValidationContext = vc;
            RecursiveValidation = true;
        }

        public virtual ModelValidationContext ValidationContext { get; private set; }

        public bool RecursiveValidation { get; set; }

        public virtual ValidationResultSet Validate(object model)
        {
            // Null and wrong-typed models throw instead of producing a result.
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (!(model is TModel typedModel))
            {
                throw new ArgumentException($"The given model ({model.GetType().FullName}) must match " +
                    $"the generic type ({typeof(TModel).FullName})", nameof(model));
            }

            // The set built by the subclass is extended in place and returned.
            var results = Validate(typedModel);

            results.AddRange(ValidateProprietary(typedModel));
            if (RecursiveValidation)
            {
                results.AddRange(ValidateSubModels(typedModel));
            }
            return results;
        }

        protected ValidationResultSet ValidateProprietary(object model)
        {
            var results = new ValidationResultSet();
            // For every public instance property, each validation function held for that
            // property's context path is run with the current value. Null functions and null
            // result sets are skipped.
            model.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .ToList().ForEach(pi =>
                {
                    ValidationContext.PushContext(pi.Name);
                    ValidationContext.ValidationSetForCurrentContext().AllValidations().ForEach(valFunk =>
                    {
                        var rSet = valFunk?.Invoke(ValidationContext, pi.GetValue(model));
                        if (rSet != null)
                        {
                            results.AddRange(rSet);
                        }
                    });
                    ValidationContext.PopContext();
                });
            return results;
        }

        private ValidationResultSet ValidateSubModels(object model)
        {
            var results = new ValidationResultSet();
            foreach (var pi in model.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var childModelObj = pi.GetValue(model);
                if (childModelObj != null)
                {
                    ValidationContext.PushContext(pi.Name);
                    // The declared property type, not the value's runtime type, chooses the
                    // validator. For example, a property typed List<IRoute> is validated per item
                    // with the route validator.
                    var pt = pi.PropertyType;

                    IModelValidator validator = null;
                    // Properties with no matching validator are skipped silently.
                    if (ValidatorManager.Instance.TryCreateValidator(pt, ValidationContext, out validator))
                    {
                        results.AddRange(validator.Validate(childModelObj));
                    }
                    ValidationContext.PopContext();
                }
            }
            return results;
        }
    }
}
