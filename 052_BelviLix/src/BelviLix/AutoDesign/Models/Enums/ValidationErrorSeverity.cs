/*
 * Severity for IValidationError; None is 0 and Problem is 3.
 */
namespace BelviLix.AutoDesign.Models.Enums
{
    public enum ValidationErrorSeverity
    {
        None,
        Warning,
        Error,
        Problem
    }
}
