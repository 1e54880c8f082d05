/*
 * Exposes a handler with the logger's new-entry signature, so it can subscribe to OnNewLogEntry.
 */
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Models.Events;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    public interface INewLogEntryHandlerProvider
    {
        NewLogEntryHandler NewLogEntryHandler { get; }
    }
}
