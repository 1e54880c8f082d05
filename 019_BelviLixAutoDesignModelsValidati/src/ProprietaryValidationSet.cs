using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviLix.AutoDesign.Models.Validation
{
    public class ProprietaryValidationSet
    {
        /// <summary>
        /// We wan't to register context when we add a validation function to context-validation dictionary.
        /// This is why the index or any additional context information is unknown when the hard-coded validation function is added.
        /// With <see cref="ModelValidationContext"/> we can register help-context that can/must be resolved in the runtime.
        /// This way we are that do not hard code single context to cover all uses.
        /// </summary>
        private Dictionary<string, List<Func<ModelValidationContext, object, ValidationResultSet>>> validators = new();

        public void AddValidation(string contextKey, Func<ModelValidationContext, object, ValidationResultSet> valFunk)
        {
            // Adding to an existing key appends rather than replaces, so duplicate registrations
            // both run.
            if (!validators.ContainsKey(contextKey))
                validators.Add(contextKey, new List<Func<ModelValidationContext, object, ValidationResultSet>>());
            validators[contextKey].Add(valFunk);
        }

        public List<Func<ModelValidationContext, object, ValidationResultSet>> AllValidations()
        {
            var all = new List<Func<ModelValidationContext, object, ValidationResultSet>>();
            // Returns a new empty list when nothing is registered, never null.
            if (!(validators?.Values.Any() ?? false)) return all;

            foreach (var contextValidators in validators?.Values)
            {
                all.AddRange(contextValidators);
            }

            return all;
        }

        /// <summary>
        /// Do not want to create too specific contextString for each validationSet
        /// This is why additional context information (like index of completetly new context entry e.g. params string [] contexts)
        /// is resolved on runtime
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public ProprietaryValidationSet CopyByContext(ModelValidationContext context)
        {
            var newSet = new ProprietaryValidationSet();

            // Matching is exact and ordinal on the path without indexes, so a key holding an index
            // such as "[0]" never matches.
            foreach (var validator in validators)
                if (string.Equals(validator.Key, context.GetContextString(false), StringComparison.Ordinal))
                    newSet.validators.Add(validator.Key, validator.Value);
            return newSet;
        }
    }
}
