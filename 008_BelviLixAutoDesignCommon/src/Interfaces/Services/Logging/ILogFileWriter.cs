/*
 * Internal log file writer. It writes one entry at a time, raises an event before each write, and
 * supplies a new-entry handler.
 */
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Models.Events;

namespace BelviLix.AutoDesign.Common.Interfaces.Services.Logging
{
    public delegate void BeforeWriteHandler(object sender, BeforeWriteArgs args);

    internal interface ILogFileWriter : INewLogEntryHandlerProvider
    {
        void Write(ILogEntry entry);

        event BeforeWriteHandler OnBeforeWrite;
    }
}
