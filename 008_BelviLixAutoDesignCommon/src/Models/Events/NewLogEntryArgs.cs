/*
 * Event data wrapping a newly created log entry.
 */
using BelviLix.AutoDesign.Common.Interfaces.Models;
using System;

namespace BelviLix.AutoDesign.Common.Models.Events
{
    public class NewLogEntryArgs : EventArgs
    {
        public NewLogEntryArgs(ILogEntry entry)
        {
            LogEntry = entry;
        }

        public ILogEntry LogEntry { get; }
    }
}
