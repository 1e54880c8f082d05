/*
 * Compares a list property with stored reference items according to ListValidationMode flags.
 * Count requires equal lengths, Contains requires at least one shared item, NotContains forbids
 * any shared item, and ContainsAll requires every reference item to be present. The checks run in
 * that order and the first failure is returned. If none fails, a single Success result is
 * returned.
 */
using BelviLix.AutoDesign.Models.Validation.Enums;
using BelviLix.AutoDesign.Models.Validation.Validators.Interfaces;
using System.Collections;

namespace BelviLix.AutoDesign.Models.Validation.Validators
{
    public class ListPropertyValidator<TList> : IPropertyValueValidator<TList> where TList : IList
    {
        private ArrayList compareItems;

        public ListPropertyValidator(IList items, ListValidationMode lvm, ModelValidationContext vc)
        {
            // The items are copied, so later changes to the caller's list do not affect
            // comparisons. A null items list throws here.
            this.compareItems = new ArrayList(items);
            ListValidationMode = lvm;
            ValidationContext = vc;
        }

        public ListValidationMode ListValidationMode { get; }

        public virtual ModelValidationContext ValidationContext { get; private set; }

        /// <summary>
        /// Builds a count-only validator by filling the reference list with placeholder zeros, so
        /// only their number matters. For example, a count of 3 accepts any three-item list.
        /// </summary>
        public static ValidationResult ValidateCount(int count, TList value, ModelValidationContext vc)
        {
            var vs = new ListPropertyValidator<TList>(new List<int>(), ListValidationMode.Count, vc);
            for (int i = 0; i < count; i++)
            {
                vs.compareItems.Add(0);
            }
            return vs.Validate(value);
        }

        public ValidationResultSet Validate(object value)
        {
            var vrs = new ValidationResultSet();
            vrs.Add(Validate((TList)value));
            return vrs;
        }


        public ValidationResult Validate(TList value)
        {
            // A count mismatch is reported as MissingItem even when the list has extra items.
            if (ListValidationMode.HasFlag(ListValidationMode.Count))
            {
                if (value.Count != compareItems.Count)
                {
                    return ValidationResult.CreateByBoolean(false, ValidationResultCode.MissingItem, ValidationContext.GetContextString());
                }
            }
            if (ListValidationMode.HasFlag(ListValidationMode.Contains) ||
                     ListValidationMode.HasFlag(ListValidationMode.NotContains))
            {
                // Items are matched with Equals, and a null reference item never matches anything.
                var contains = compareItems.Cast<object>().Any(item => value.Cast<object>().Any(item2 => item?.Equals(item2) ?? false));
                if (contains == false && ListValidationMode.HasFlag(ListValidationMode.Contains))
                {
                    return ValidationResult.CreateByBoolean(false, ValidationResultCode.MissingItem, ValidationContext.GetContextString());
                }
                else if (contains && ListValidationMode.HasFlag(ListValidationMode.NotContains))
                {
                    return ValidationResult.CreateByBoolean(false, ValidationResultCode.InvalidValue, ValidationContext.GetContextString());
                }
            }

            // With an empty reference list ContainsAll always passes, whereas Contains fails
            // because no item can match.
            if (ListValidationMode.HasFlag(ListValidationMode.ContainsAll) &&
                  compareItems.Cast<object>().All(item => value.Cast<object>().Any(item2 => item?.Equals(item2) ?? false)) == false)
            {
                return ValidationResult.CreateByBoolean(false, ValidationResultCode.MissingItem, ValidationContext.GetContextString());
            }
            return ValidationResult.CreateByBoolean(true, ValidationResultCode.Success, ValidationContext.GetContextString());
        }
    }
}
