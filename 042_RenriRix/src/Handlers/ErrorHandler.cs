/*
 * The HandleError overloads route exceptions, resource codes and raw strings into one overload
 * that writes the log, shows the message and sends an error metric. Logging appends to
 * SessionLogs, a list capped at 200 entries, and also writes to Trace when tracing is enabled.
 * Display picks an info bar or a MessageBox from the error level and a MessageViewMethod; the
 * obsolete overloads first turn their boolean flags into such a method. Shown ERROR and FATAL
 * messages update LastShownError and can ask the user to send a report, but for ERROR only the
 * first time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RenriRix.Extensions;

namespace RenriRix.Handlers
{
    public static class ErrorHandler
    {
        // In specific cases it is important that there aren't too many logs written to the trace in short time period.
        // The following variables are used to prevent excessive number of messages in such cases
        private static int SpamMessageCounter { get; set; }
        private static DateTime SpamCheckTimestamp { get; set; } = DateTime.UtcNow;
        private static TimeSpan SpamCheckInterval { get; set; } = TimeSpan.FromSeconds(1);
        private static int SpamMessageMaxCount { get; set; } = 100;
        /// <summary>
        /// Cleared by the first ERROR that reaches the report prompt; after that, only FATAL errors
        /// ask for a report for the rest of the process.
        /// </summary>
        private static bool FirstError = true;

        private static string Title
        {
            get { return ConfigManager.DialogTitle; }
        }

        /// <summary>
        /// Refers to the latest ERROR or FATAL entry that was shown, or to the entry built for a
        /// hidden config-load error. Its code is quoted when the user is asked to report.
        /// </summary>
        internal static Data.Report.ReportLogEntry LastShownError { get; private set; }

        /// <summary>
        /// If user is in offline mode and LastShownError is not set by HandleError,
        /// we need to set it here to a hidden ConfigLoadError, if any exists
        /// </summary>
        internal static void AssignLastErrorShownValueIfInOfflineModeAndHiddenConfigLoadErrorExists()
        {
            // Runs when nothing has been shown yet or the config was not loaded online. In the
            // offline case, a stored config-load error replaces any error shown earlier.
            if (LastShownError == null || ConfigManager.ConfigLoadStatus != Enums.ConfigLoadStatus.Online)
            {
                if (null != ConfigManager.Loader.LastConfigLoadGALSARENError)
                {
                    var e = ConfigManager.Loader.LastConfigLoadGALSARENError;
                    // An already logged entry with the same code is preferred, so its tracking
                    // code is kept. Only when none exists is a new entry with a fresh tracking
                    // code created, and that entry is not added to SessionLogs.
                    if (!TryUpdateLastShownError(e.ErrorCode, e.FriendlyMessage))
                    {
                        LastShownError = new Data.Report.ReportLogEntry
                        {
                            ErrorCode = e.ErrorCode,
                            ErrorLevel = e.Level,
                            Timestamp = DateTime.UtcNow,
                            Message = e.FriendlyMessage,
                            TrackingCode = Guid.NewGuid()
                        };
                    }
                }
            }
        }

        internal static List<Data.Report.ReportLogEntry> SessionLogs { get; } = new List<Data.Report.ReportLogEntry>();
        private static int SessionLogsMaxCount = 200;
        internal static void AddToSessionLogs(Data.Report.ReportLogEntry entry)
        {
            // Drops the oldest entries first: adding the 201st entry removes the one at index 0,
            // so the list keeps the latest 200 in insertion order.
            SessionLogs.Add(entry);
            while (SessionLogs.Count > SessionLogsMaxCount)
            {
                SessionLogs.RemoveAt(0);
            }
        }

        private static bool TryUpdateLastShownError(string errorCode, string friendlyMessage)
        {
            try
            {
                // Searches from the end, so a repeated error code resolves to its newest ERROR or
                // FATAL entry, whose FriendlyMessage is then replaced with the text just shown.
                var lastLogEntry = SessionLogs.LastOrDefault(e => e.ErrorLevel > Enums.ErrorLevel.WARNING && e.ErrorCode == errorCode);
                if (lastLogEntry != null)
                {
                    LastShownError = lastLogEntry;
                    LastShownError.FriendlyMessage = friendlyMessage;
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the caller then gets false and may build its own
                // entry.
                LogError(ex);
            }
            return false;
        }

        /// <summary>
        /// With ForceInfoBar, a failed bar is not replaced by a dialog for INFO, WARNING or ERROR.
        /// FATAL codes still get a dialog because ShowError ignores the method at that level.
        /// </summary>
        internal static void ShowInfoBar(Enums.ResourceCode resCode, bool reportError = true)
        {
            // We want to show an InfoBar regardless of Enums.ErrorLevel for the given ResourceCode
            HandleError(
                ResourceHandler.GetErrorCode(resCode),
                ResourceHandler.GetTextResourceUI(resCode),
                ResourceHandler.GetTextResourceLog(resCode),
                resCode.GetErrorLevel(),
                reportError,
                Enums.MessageViewMethod.ForceInfoBar
            );
        }

        /* 
        Handle native .NET exception. 

        Usages:
          try
          {
              ...
          }
          catch(Exception e)
          {
              HandleError(e, ...);
          }
        
        GALSARENException could be used to encapsulate the error into our enum/textfile system.
        */
        [Obsolete]
        public static void HandleError(Exception exception, bool reportError, bool forceShow)
        {
            var ex = EnsureEncapsulation(exception);
            if (ex.IsHandled)
            {
                // Don't handle twice.
                return;
            }
            reportError = ex.ReportException ?? reportError;

            ex.IsHandled = true;
            // Both legacy force flags are passed as false, so forceShow here only chooses between
            // no display and DefaultForLevel.
            HandleError(ex.ErrorCode, ex.FriendlyMessage, ex.ToString(), ex.Level, reportError, forceShow, false, false);
        }

        /* 
        Handle error by using enumerated resource codes. 

        Usages:
        if(somethingWentWrong)
        {
            HandleError(Enums.ResourceCode.ErrorSomethingWentWrong, ...);
        }
        */
        [Obsolete]
        internal static void HandleError(Enums.ResourceCode resCode, bool reportError, bool forceShow)
        {
            HandleError(
                ResourceHandler.GetErrorCode(resCode),
                ResourceHandler.GetTextResourceUI(resCode),
                ResourceHandler.GetTextResourceLog(resCode),
                resCode.GetErrorLevel(),
                reportError,
                forceShow,
                false,
                false
            );
        }

        /* 
        Handle error by using hardcoded message. 
        */
        [Obsolete]
        public static void HandleError(string errorCode, string message, Enums.ErrorLevel level, bool reportError, bool forceShow, bool forceSeparateDialog, bool forceBar)
        {
            HandleError(errorCode, message, message, level, reportError, forceShow, forceSeparateDialog, forceBar);
        }
        [Obsolete]
        public static void HandleError(string errorCode, string displayMessage, string logMessage, Enums.ErrorLevel level, bool reportError, bool forceShow, bool forceSeparateDialog, bool forceBar)
        {
            // The boolean flags are first turned into a MessageViewMethod, then follow the same
            // path as the newer overloads.
            var method = GetViewMethod(level, forceShow, forceSeparateDialog, forceBar);
            HandleError(errorCode, displayMessage, logMessage, level, reportError, method);
        }

        /// <summary>
        /// The force flags matter only once forceShow or the level already allows display, and only
        /// below ERROR. Examples: WARNING with no flags gives None. INFO with forceShow and
        /// forceBar gives ForceInfoBar. forceSeparateDialog wins over forceBar. ERROR and FATAL
        /// always give DefaultForLevel.
        /// </summary>
        public static Enums.MessageViewMethod GetViewMethod(Enums.ErrorLevel level, bool forceShow = false, bool forceSeparateDialog = false, bool forceBar = false)
        {
            // Determine which method through which to show the message
            var method = forceShow || level > Enums.ErrorLevel.WARNING ? Enums.MessageViewMethod.DefaultForLevel : Enums.MessageViewMethod.None;

            // The following usage of legacy params will be removed when native errors are handled without ErrorLevel
            if (method != Enums.MessageViewMethod.None && level < Enums.ErrorLevel.ERROR)
            {
                if (forceSeparateDialog)
                {
                    method = Enums.MessageViewMethod.ForceDialog;
                }
                else if (forceBar)
                {
                    method = Enums.MessageViewMethod.ForceInfoBar;
                }
            }

            return method;
        }

        /* 
        Handle native .NET exception. 

        Usages:
          try
          {
              ...
          }
          catch(Exception e)
          {
              HandleError(e, ...);
          }
        
        GALSARENException could be used to encapsulate the error into our enum/textfile system.
        */
        public static void HandleError(Exception exception, bool reportError = true, Enums.MessageViewMethod method = Enums.MessageViewMethod.DefaultForLevel)
        {
            var ex = EnsureEncapsulation(exception);
            if (ex.IsHandled)
            {
                // Don't handle twice.
                return;
            }
            // A ReportException set on the exception overrides the caller's reportError; null
            // keeps the caller's choice.
            reportError = ex.ReportException ?? reportError;

            // Set before dispatch, so any later call with the same exception object returns at the
            // IsHandled check, including a call made while the message is displayed.
            ex.IsHandled = true;
            HandleError(ex.ErrorCode, ex.FriendlyMessage, ex.ToString(), ex.Level, reportError, method);
        }

        /* 
        Handle error by using enumerated resource codes. 

        Usages:
        if(somethingWentWrong)
        {
            HandleError(Enums.ResourceCode.ErrorSomethingWentWrong, ...);
        }
        */
        internal static void HandleError(Enums.ResourceCode resCode, bool reportError = true, Enums.MessageViewMethod method = Enums.MessageViewMethod.DefaultForLevel)
        {
            HandleError(
                ResourceHandler.GetErrorCode(resCode),
                ResourceHandler.GetTextResourceUI(resCode),
                ResourceHandler.GetTextResourceLog(resCode),
                resCode.GetErrorLevel(),
                reportError,
                method
            );
        }

        internal static void HandleError(Enums.ResourceCode resCode, string additionalLogInfo, bool reportError = true, Enums.MessageViewMethod method = Enums.MessageViewMethod.DefaultForLevel)
        {
            // additionalLogInfo is appended, after a space, to the log text only; the user still
            // sees the plain resource text.
            HandleError(
                ResourceHandler.GetErrorCode(resCode),
                ResourceHandler.GetTextResourceUI(resCode),
                ResourceHandler.GetTextResourceLog(resCode) + (string.IsNullOrEmpty(additionalLogInfo) ? "" : " " + additionalLogInfo),
                resCode.GetErrorLevel(),
                reportError,
                method
            );
        }

        internal static void HandleError(Enums.ResourceCode resCode, Exception innerException, string additionalLogInfo, bool reportError = true, Enums.MessageViewMethod method = Enums.MessageViewMethod.DefaultForLevel)
        {
            // The inner exception is wrapped under resCode first, so code, level and messages come
            // from the wrapper, which the exception overload then handles once.
            HandleError(Encapsulate(resCode, innerException, additionalLogInfo), reportError, method);
        }

        /* 
        Handle error by using hardcoded message. 
        */
        public static void HandleError(string errorCode, string message, Enums.ErrorLevel level, bool reportError, Enums.MessageViewMethod method = Enums.MessageViewMethod.DefaultForLevel)
        {
            // Show the same message both in UI and to the log
            HandleError(errorCode, message, message, level, reportError, method);
        }
        public static void HandleError(string errorCode, string displayMessage, string logMessage, Enums.ErrorLevel level, bool reportError, Enums.MessageViewMethod method = Enums.MessageViewMethod.DefaultForLevel)
        {
            // Logging comes first so the entry is already in SessionLogs when ShowError, through
            // TryUpdateLastShownError, looks it up by error code to set LastShownError.
            LogError(errorCode, logMessage, level);
            var hadViewMethod = ShowError(errorCode, displayMessage, level, reportError, method);

            // The metric records whether a view was used, as returned by ShowError.
            MetricsHandler.TrySendErrorMetric(level, errorCode, displayMessage, logMessage, DateTime.UtcNow, hadViewMethod, false);
        }

        /// <summary>
        /// Returns whether a view was shown or attempted. FATAL ignores None and any chosen method
        /// and always gets a dialog, and reporting is switched off below ERROR. DefaultForLevel is
        /// resolved first, so INFO and WARNING prefer the info bar and ERROR prefers a dialog.
        /// </summary>
        private static bool ShowError(string errorCode, string displayMessage, Enums.ErrorLevel level, bool reportError, Enums.MessageViewMethod method = Enums.MessageViewMethod.DefaultForLevel)
        {
            // Don't show if told to be quiet
            if (level != Enums.ErrorLevel.FATAL && method == Enums.MessageViewMethod.None)
            {
                return false;
            }

            if (level < Enums.ErrorLevel.ERROR)
            {
                reportError = false;
            }

            switch (level)
            {
                case Enums.ErrorLevel.INFO when reportError:
                case Enums.ErrorLevel.INFO:
                case Enums.ErrorLevel.WARNING when reportError:
                case Enums.ErrorLevel.WARNING:
                    if (method == Enums.MessageViewMethod.DefaultForLevel)
                    {
                        method = GetDefaultViewMethod(level);
                    }
                    switch (method)
                    {
                        case Enums.MessageViewMethod.PreferInfoBar:
                            // Falls back to a dialog when there is no browser or ShowMessage
                            // fails, and counts as shown either way.
                            if (!ShowErrorBar(errorCode, displayMessage, level, reportError))
                            {
                                ShowErrorDialog(errorCode, displayMessage, level, reportError);
                            }
                            return true;
                        case Enums.MessageViewMethod.ForceInfoBar:
                            // No fallback here; the result is the bar's own success.
                            return ShowErrorBar(errorCode, displayMessage, level, reportError);
                        case Enums.MessageViewMethod.PreferDialog:
                        case Enums.MessageViewMethod.ForceDialog:
                            ShowErrorDialog(errorCode, displayMessage, level, reportError);
                            return true;
                        case Enums.MessageViewMethod.DefaultForLevel:
                        default:
                            return false;
                    }

                case Enums.ErrorLevel.ERROR when reportError:
                case Enums.ErrorLevel.ERROR:
                    if (method == Enums.MessageViewMethod.DefaultForLevel)
                    {
                        method = GetDefaultViewMethod(level);
                    }
                    switch (method)
                    {
                        case Enums.MessageViewMethod.PreferInfoBar:
                            if (!ShowErrorBar(errorCode, displayMessage, level, reportError))
                            {
                                ShowErrorDialog(errorCode, displayMessage, level, reportError);
                            }
                            return true;
                        case Enums.MessageViewMethod.ForceInfoBar:
                            return ShowErrorBar(errorCode, displayMessage, level, reportError);
                        case Enums.MessageViewMethod.PreferDialog:
                        case Enums.MessageViewMethod.ForceDialog:
                            ShowErrorDialog(errorCode, displayMessage, level, reportError);
                            return true;
                        case Enums.MessageViewMethod.DefaultForLevel:
                        default:
                            return false;
                    }

                case Enums.ErrorLevel.FATAL when reportError:
                case Enums.ErrorLevel.FATAL:
                    ShowErrorDialog(errorCode, displayMessage, level, reportError);
                    return true;

                default:
                    // Reached only for an ErrorLevel value outside the four handled ones.
                    throw new ArgumentOutOfRangeException(nameof(level), $"Unknown error level {level}");
            }
        }

        private static Enums.MessageViewMethod GetDefaultViewMethod(Enums.ErrorLevel level)
        {
            switch (level)
            {
                case Enums.ErrorLevel.FATAL:
                    return Enums.MessageViewMethod.ForceDialog;
                case Enums.ErrorLevel.ERROR:
                    return Enums.MessageViewMethod.PreferDialog;
                case Enums.ErrorLevel.INFO:
                case Enums.ErrorLevel.WARNING:
                    return Enums.MessageViewMethod.PreferInfoBar;
                default:
                    throw new ArgumentOutOfRangeException(nameof(level), level, null);
            }
        }

        /* 
        Log errors to trace
        */
        internal static void LogError(Enums.ResourceCode resCode)
        {
            TraceMessage(resCode.GetErrorCode(), ResourceHandler.GetTextResourceLog(resCode), resCode.GetErrorLevel());
        }

        internal static void LogError(Exception exception)
        {
            var ex = EnsureEncapsulation(exception);
            // Non-GALSAREN exceptions are wrapped under ErrorDefault first, so every log line
            // carries an error code and level.
            TraceMessage(ex.ErrorCode, ex.ToString(), ex.Level);
        }

        internal static void LogError(Enums.ResourceCode resCode, Exception innerException)
        {
            var ex = Encapsulate(resCode, innerException);
            TraceMessage(ex.ErrorCode, ex.ToString(), ex.Level);
        }

        internal static void LogError(string message, Enums.ErrorLevel level = Enums.ErrorLevel.INFO)
        {
            // Plain messages take the error code of the level's default resource code.
            LogError(level.GetDefaultResourceCode().GetErrorCode(), message, level);
        }
        internal static void LogError(string errorCode, string message, Enums.ErrorLevel level = Enums.ErrorLevel.INFO)
        {
            TraceMessage(errorCode, message, level);
        }
        private static void TraceMessage(string errorCode, string msg, Enums.ErrorLevel level)
        {
            var timestamp = DateTime.UtcNow;
            // Every message enters SessionLogs with its own tracking code even when tracing is
            // disabled; only the Trace output depends on EnableTrace.
            AddToSessionLogs(new Data.Report.ReportLogEntry
            {
                ErrorCode = errorCode,
                ErrorLevel = level,
                Timestamp = timestamp,
                Message = msg,
                TrackingCode = System.Guid.NewGuid()
            });

            // Prefixes a UTC timestamp with four fractional-second digits, a source tag chosen by
            // IsConnect, and the level name.
            msg = $"{timestamp:yyyy-MM-dd HH:mm:ss.ffff} {(ConfigManager.Runtime.IsConnect ? "GALSAREN" : "MCCTRL")} {level.ToString()}: {msg}";

            if (!ConfigManager.Debug.EnableTrace)
            {
                return;
            }

            System.Diagnostics.Trace.WriteLine(msg);
        }

        /// <summary>
        /// The count is checked only on the first call after the interval has passed, so it covers
        /// the whole time since the last reset, not a sliding one-second window. More than
        /// SpamMessageMaxCount calls by then throws; otherwise the window restarts.
        /// </summary>
        private static void CheckBlockLogSpamCondition()
        {
            SpamMessageCounter++;

            if (DateTime.UtcNow - SpamCheckTimestamp > SpamCheckInterval)
            {
                if (SpamMessageCounter > SpamMessageMaxCount)
                {
                    throw Factories.GALSARENExceptionFactory.CreateGALSARENException(Enums.ResourceCode.ErrorDefault, "(LOG SPAMMING DETECTED)", "Log spamming detected!");
                }
                SpamCheckTimestamp = DateTime.UtcNow;
                SpamMessageCounter = 0;
            }
        }

        /* 
        Show user friendly error
        */
        internal static bool ShowErrorBar(string errorCode, string message, Enums.ErrorLevel level = Enums.ErrorLevel.INFO, bool reportError = false)
        {
            // Without a browser instance no bar can be shown, and false lets PreferInfoBar fall
            // back to a dialog.
            if (!BrowserManager.HasInstance) { return false; }
            var success = BrowserManager.Instance.ShowMessage(message, level);
            // Only shown ERROR and FATAL messages update LastShownError and may ask for a report;
            // INFO and WARNING bars stop here.
            if (success && level > Enums.ErrorLevel.WARNING)
            {
                TryUpdateLastShownError(errorCode, message);
                if (reportError) { CheckAndShowReportErrorDialog(level); }
            }
            return success;
        }

        internal static void ShowErrorDialog(string errorCode, string message, Enums.ErrorLevel level = Enums.ErrorLevel.INFO, bool reportError = false)
        {
            // FATAL always asks for a report, whatever reportError says, while ERROR asks only
            // when reportError is set; WARNING and INFO only show the box.
            switch (level)
            {
                case Enums.ErrorLevel.FATAL:
                    MessageBox.Show(message, Title, MessageBoxButton.OK, MessageBoxImage.Error);

                    // Runs after the box closes, since MessageBox.Show blocks until the user
                    // dismisses it.
                    TryUpdateLastShownError(errorCode, message);
                    CheckAndShowReportErrorDialog(level);
                    break;
                case Enums.ErrorLevel.ERROR:
                    MessageBox.Show(message, Title, MessageBoxButton.OK, MessageBoxImage.Error);

                    TryUpdateLastShownError(errorCode, message);
                    if (reportError) { CheckAndShowReportErrorDialog(level); }
                    break;
                case Enums.ErrorLevel.WARNING:
                    MessageBox.Show(message, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                    break;
                case Enums.ErrorLevel.INFO:
                    MessageBox.Show(message, Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static void CheckAndShowReportErrorDialog(Enums.ErrorLevel level)
        {
            try
            {
                switch (level)
                {
                    case Enums.ErrorLevel.FATAL:
                        ShowReportErrorDialogIfEnabled();
                        break;
                    // FirstError is cleared before the prompt appears, so even a failed prompt is
                    // not repeated. Later ERRORs match no case and do nothing.
                    case Enums.ErrorLevel.ERROR when FirstError: // if this is the first ERROR level message, ask to report it
                        FirstError = false;
                        ShowReportErrorDialogIfEnabled();
                        break;
                    case Enums.ErrorLevel.INFO:
                    case Enums.ErrorLevel.WARNING:
                        break;
                }
            }
            catch (Exception e)
            {
                // Any failure while prompting or sending is logged and not rethrown, so the error
                // display that triggered the prompt still completes.
                LogError(e);
            }
        }

        private static void ShowReportErrorDialogIfEnabled()
        {
            if (ConfigManager.Report.IsErrorReportingEnabled)
            {
                // Falls back to "???" when no error has been recorded as shown.
                LogError("Asking user to report the last error shown (" + (LastShownError?.ErrorCode ?? "???") + ").");
                ShowReportErrorDialog();
            }
            else
            {
                LogError("Error reporting is disabled.");
            }
        }

        private static void ShowReportErrorDialog()
        {
            var result = MessageBox.Show(
                ResourceHandler.GetTextResource(Enums.ResourceCode.InfoSendReportAfterError) + "\n\n" +
                ResourceHandler.GetTextResource(Enums.ResourceCode.InfoAskSendReportNow),
                Title,
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            // Only a Yes answer builds an Issue report and hands it to ReportHandler for sending
            // by email.
            if (result == MessageBoxResult.Yes)
            {
                LogError("User agreed to report the error.");
                var reportInfo = ReportHandler.CreateReport(Enums.ReportType.Issue);
                ReportHandler.SendReportViaEmail(reportInfo, true);
            }
            else
            {
                LogError("User doesn't want to report the error.");
            }
        }

        /* 
        Error handling ends here.
        Private utility functions after-wards.
        */

        private static Exceptions.GALSARENException EnsureEncapsulation(Exception exception)
        {
            // A GALSARENException passes through as the same object, so its IsHandled flag takes
            // effect. Any other exception is wrapped under ErrorDefault with a note added to the
            // log text.
            var ex = exception as Exceptions.GALSARENException;
            if (ex == null)
            {
                ex = Encapsulate(Enums.ResourceCode.ErrorDefault, exception, "An error which wasn't encapsulated in GALSARENException occurred!");
            }

            return ex;
        }

        private static Exceptions.GALSARENException Encapsulate(Enums.ResourceCode code, Exception innerException, string additionalLogInfo = null)
        {
            return Factories.GALSARENExceptionFactory.CreateGALSARENException(code, innerException, additionalLogInfo);
        }
    }
}
