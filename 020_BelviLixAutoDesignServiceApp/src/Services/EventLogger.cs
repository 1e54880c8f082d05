/*
 * Forwards each incoming log entry's text to an event-log view model and to a debug console, each
 * output switched on by its own flag. Entries arrive through the delegate handed out by
 * NewLogEntryHandler. The view model is looked up from the view service on the first entry that
 * arrives while the view output is on, and is then reused. Text for the view is always passed on
 * through the WPF dispatcher.
 */
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models.Events;
using BelviLix.AutoDesign.ServiceApp.Enums;
using BelviLix.AutoDesign.ServiceApp.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.ViewModels;
using System;
using System.Windows;

namespace BelviLix.AutoDesign.ServiceApp.Services
{
    public class EventLogger : IEventLogger, INewLogEntryHandlerProvider
    {
        public EventLogger(IViewService viewService, IDebugConsoleService debugService)
        {
            this.ViewService = viewService;
            this.DebugConsole = debugService;
        }

        public bool EnableEventLogView { get; set; }
        public bool EnableDebugConsole { get; set; }

        private IDIContainer Container { get; }
        private IDebugConsoleService DebugConsole { get; }
        private IViewService ViewService { get; set; }
        private EventLogViewModel TargetViewModel { get; set; }

        /// <summary>
        /// Each read builds a new delegate bound to HandleNewLogEntry. Delegates with the same
        /// target and method compare equal, so a later read can still unsubscribe one handed out
        /// earlier.
        /// </summary>
        public NewLogEntryHandler NewLogEntryHandler => new NewLogEntryHandler(this.HandleNewLogEntry);
        public void HandleNewLogEntry(object sender, NewLogEntryArgs args)
        {
            if (args?.LogEntry != null)
            {
                if (EnableEventLogView)
                {
                    // Only a successful lookup is kept, so a null result is retried on the next
                    // entry.
                    if (TargetViewModel == null)
                    {
                        TargetViewModel = this.ViewService?.GetViewModel<EventLogViewModel>(AppView.EventLogs.ToString("G"));
                    }
                    this.PushLogText(args.LogEntry.ToLogString());
                }
                if (EnableDebugConsole && DebugConsole != null)
                {
                    // The console is opened on demand the first time an entry is written to it.
                    if (!DebugConsole.HasConsole) DebugConsole.TryOpenConsole();
                    DebugConsole.TryWriteLine(args.LogEntry.ToLogString());
                }
            }
        }

        public void PushLogText(string msg)
        {
            // Without a running WPF application the text for the view is dropped.
            if (Application.Current != null)
            {
                // Invoke runs synchronously on the UI thread, so the caller waits until the view
                // model has taken the text.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    TargetViewModel?.PushLogText(msg);
                });
            }
        }
    }
}
