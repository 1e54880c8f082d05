/*
 * Event data wrapping a single log entry, set once at construction.
 */
using System;
using BelviLix.AutoDesign.Common.Interfaces.Models;

namespace BelviLix.AutoDesign.Common.Models.Events
{
    internal class NewLogEntryArgs : EventArgs
    {
        #region Constructors

        public NewLogEntryArgs(ILogEntry entry)
        {
            this.LogEntry = entry;
        }

        #endregion


        #region Properties

        public ILogEntry LogEntry { get; }

        #endregion
    }
}
