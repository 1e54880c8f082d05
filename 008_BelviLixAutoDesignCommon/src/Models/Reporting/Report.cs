/*
 * A report tied to an optional parameter, error code and log entries.
 */
using System;
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Common.Models.Reporting
{
    public class Report
    {
        /// <summary>
        /// Each instance gets a new uppercase hyphenated GUID string.
        /// </summary>
        public string ReportId { get; set; } = Guid.NewGuid().ToString("D").ToUpper();
        
        public string? ParameterId { get; set; }
        
        public string? ErrorCode { get; set; }

        public List<LogEntry>? LogEntries { get; set; }
    }
}
