/*
 * Collects validation results as a list and summarises them. A non-success result counts as an
 * error unless it is flagged TreatAsWarning, in which case it counts as a warning. An empty set is
 * neither failed nor warned.
 */
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Validation.Enums;
using System.Linq;

namespace BelviLix.AutoDesign.Models.Validation
{
    public class ValidationResultSet : List<ValidationResult>
    {
        public ValidationResultSet() : base() { }

        /// <summary>
        /// Warnings never make the set failed. Only unflagged non-success results do.
        /// </summary>
        public bool IsFailed => this.Any(res =>
            !res.TreatAsWarning && res.Code != ValidationResultCode.Success);

        public bool HasWarnings => this.Any(res =>
            res.TreatAsWarning && res.Code != ValidationResultCode.Success);

        /// <summary>
        /// None (the default 0) returns every non-success result; Warning or Error keeps only
        /// results whose TreatAsWarning flag matches.
        /// </summary>
        public IEnumerable<ValidationResult> Errors(ValidationErrorSeverity severityFilter = 0) =>
            this.Where(e => !e.IsSuccess &&
                (severityFilter == ValidationErrorSeverity.None
                    || (e.TreatAsWarning
                        ? severityFilter == ValidationErrorSeverity.Warning
                        : severityFilter == ValidationErrorSeverity.Error)
                ));
    }
}
