/*
 * Records the outcome of one check as a code, the dotted context path it applies to, and
 * optionally a text form of the checked value. Instances come only from the static Create methods,
 * each of which sets Code to Success when its condition holds and to the caller's error code
 * otherwise. Message and ToString turn the result into text through a fixed code-to-message table.
 */
using System;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation
{
    public class ValidationResult
    {
        /// <summary>
        /// Private, so every instance goes through one of the Create methods, each of which assigns
        /// Code.
        /// </summary>
        private ValidationResult()
        {
        }
        
        public ValidationResultCode Code { get; private set; }

        public string ValidatedValue { get; private set; }

        public string Context { get; private set; }

        public string Message
        {
            get
            {
                var codeMessage = ValidationResultCodeMessage(Code);
                // Boolean and null-check results leave ValidatedValue null, so their message is
                // just the code text.
                if (!string.IsNullOrEmpty(ValidatedValue))
                    return codeMessage +" (" + ValidatedValue +")";
                return codeMessage;
            }
            
        
        }

        /// <summary>
        /// TreatAsWarning has no effect here: a warning still carries a non-Success code and
        /// reports false.
        /// </summary>
        public bool IsSuccess => Code == ValidationResultCode.Success;

        /// <summary>
        /// Validation results that Error and are treated as a warning for UX
        /// </summary>
        public bool TreatAsWarning { get; private set; }

        public static ValidationResult CreateByEquality<T>(T refVal, T val, ValidationResultCode errorCode,
            string context, bool isWarning = false)
        {
            // A null refVal fails even when val is also null.
            var code = refVal != null && refVal.Equals(val)
                ? ValidationResultCode.Success
                : errorCode;

            return new ValidationResult {Code = code, Context = context, TreatAsWarning = isWarning, ValidatedValue = val?.ToString()??string.Empty};
        }

        public static ValidationResult CreateByInEquality<T>(T refVal, T val, ValidationResultCode errorCode,
            string context, bool isWarning = false)
        {
            // Mirrors the equality check: a null refVal always succeeds, and only a refVal equal
            // to val fails.
            var code = refVal == null || !refVal.Equals(val)
                ? ValidationResultCode.Success
                : errorCode;
            return new ValidationResult {Code = code, Context = context, TreatAsWarning = isWarning, ValidatedValue = val?.ToString()??string.Empty};
        }

        /// <summary>
        /// Simple helper for checking intValues.
        /// Can be used for exampple when checking pipe segment spacing.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="val"></param>
        /// <param name="errorCode"></param>
        /// <param name="context"></param>
        /// <param name="isWarning"></param>
        /// <returns></returns>
        public static ValidationResult CreateByIntRange(int min, int max, int val, ValidationResultCode errorCode,
            string context, bool isWarning = false)
        {
            // Inclusive at both ends. With min 10, max 50 and val 60, Code becomes errorCode and
            // ValidatedValue becomes "60 / 10 - 50". When min is greater than max, no value
            // passes.
            var code = val >= min && val <= max
                ? ValidationResultCode.Success
                : errorCode;

            return new ValidationResult {Code = code, Context = context, TreatAsWarning = isWarning, ValidatedValue = $"{val.ToString()} / {min} - {max}"};
        }
        
        public static ValidationResult CreateByBoolean(bool checkValue, ValidationResultCode errorCode,
            string context, bool isWarning = false)
        {
            // ValidatedValue is not set, so the result carries only the code and context.
            var code = checkValue ? ValidationResultCode.Success : errorCode;

            return new ValidationResult {Code = code, Context = context, TreatAsWarning = isWarning};
        }

        public static ValidationResult CreateByNullCheck(object checkValue, ValidationResultCode errorCode,
            string context, bool isWarning = false)
        {
            var code = checkValue != null
                ? ValidationResultCode.Success
                : errorCode;
            return new ValidationResult {Code = code, Context = context, TreatAsWarning = isWarning};
        }

        public override string ToString()
        {
            // For example, "Value is out of range (60 / 10 - 50):
            // Parameter.Options.RouteOptions.SegmentSpacing" for a ValueOutOfRange range result.
            return Message + ": " + Context;
        }

        private static string ValidationResultCodeMessage(ValidationResultCode code)
        {
            switch (code)
            {
                case ValidationResultCode.None:
                    return "Not validated";
                case ValidationResultCode.Success:
                    return "Success";
                case ValidationResultCode.InvalidValue:
                    return "Invalid value";
                case ValidationResultCode.NegativeValueNotAllowed:
                    return "Negative value not allowed";
                case ValidationResultCode.MissingValue:
                    return "Missing a value";
                case ValidationResultCode.MissingItem:
                    return "Missing a list item(s)";
                case ValidationResultCode.EmptyList:
                    return "An empty list not allowed";
                case ValidationResultCode.ValueOutOfRange:
                    return "Value is out of range";
                case ValidationResultCode.LowValue:
                    return "Value is low";
                case ValidationResultCode.HighValue:
                    return "Value is high";
                case ValidationResultCode.EqualValues:
                    return "Invalid use of equal values";
                case ValidationResultCode.InconsistentValues:
                    return "Inconsistent use of values";
                case ValidationResultCode.TerminalNotInsideRoom:
                    return "The terminal is not located inside any room";
                case ValidationResultCode.UnknownValidationError:
                    return "An unknown data validation error";
                default:
                    // A code missing from this switch throws, which makes both Message and
                    // ToString throw for that result.
                    throw new ArgumentOutOfRangeException(nameof(code), code, null);
            }
        }
    }
}
