/*
 * A validation finding with context, description text and a severity level.
 */
using BelviLix.AutoDesign.Models.Enums;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Result
{
    public interface IValidationError
    {
        string Context { get; }
        string Description { get; }
        ValidationErrorSeverity Severity { get; }
    }
}
