/*
 * Describes one problem found while validating input: the input that caused it, a text description
 * and a severity. The severity is held as a ValidationErrorSeverity enum and exchanged as its name
 * string.
 */
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models.Data.Result
{
    /// <summary>
    /// In the debugger, the display shows the severity name, the description in quotes and the
    /// context.
    /// </summary>
    [DataContract(Name = "ValidationError", Namespace = "", IsReference = false)]
    [DebuggerDisplay("{SeverityStr} '{Description}' at {Context}")]
    public class ValidationError : IValidationError
    {
        /// <summary>
        /// The context of this error, indicates which input caused the error.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "Context")]
        public string Context { get; set; }

        /// <summary>
        /// Description for this error.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "Description")]
        public string Description { get; set; }

        /// <summary>
        /// Severity for this error.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "Severity")]
        public string SeverityStr
        {
            get => this.Severity.ToString();
            // Parsing ignores case; null, empty or unknown names fall back to Problem.
            set => this.Severity = ValidationErrorSeverity.TryParse(value, true, out ValidationErrorSeverity v) ? v : Enums.ValidationErrorSeverity.Problem;
        }
        /// <summary>
        /// Only SeverityStr is part of the contract; code should read and set this enum.
        /// </summary>
        [IgnoreDataMember]
        public ValidationErrorSeverity Severity { get; set; }
    }
}
