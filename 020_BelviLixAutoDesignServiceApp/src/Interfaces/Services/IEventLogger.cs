/*
 * A logger contract with switches for the event-log view and debug console, plus raw text output.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;

namespace BelviLix.AutoDesign.ServiceApp.Interfaces.Services
{
    public interface IEventLogger : INewLogEntryHandlerProvider
    {
        bool EnableEventLogView { get; set; }
        bool EnableDebugConsole { get; set; }

        void PushLogText(string msg);
    }
}
