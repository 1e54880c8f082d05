using System;
using System.Windows.Forms;
using DalneNex.Connect.Common.Enums;
using RenriRix;
using RenriRix.Enums;
using RenriRix.Handlers;

namespace DalneNex.Connect.Common
{
    /// <summary>
    /// Logging and user messages of the Connect code. Messages are logged through RenriRix's error
    /// handler (trace and session log); a message for the user is also shown in a message box.
    /// </summary>
    public static class ErrorUtils
    {
        public static void LogMessage(string message, ConnectErrorLevel level = ConnectErrorLevel.Information)
        {
            Log(null, message, level);
        }

        public static void LogError(string message, Exception exception = null, ConnectErrorCode? errorCode = null)
        {
            Log(errorCode, exception == null ? message : message + " " + exception, ConnectErrorLevel.Error);
        }

        public static void ShowErrorMessage(this string message, ConnectErrorCode? errorCode = null)
        {
            Log(errorCode, message, ConnectErrorLevel.Error);
            Show(message, MessageBoxIcon.Error);
        }

        public static void ShowInfoMessage(this string message, ConnectErrorCode? errorCode = null)
        {
            Log(errorCode, message, ConnectErrorLevel.Information);
            Show(message, MessageBoxIcon.Information);
        }

        public static void HandleError(this Exception exception, bool notifyUser)
        {
            HandleError(exception, null, ConnectErrorLevel.Error, null, notifyUser);
        }

        public static void HandleError(this Exception exception, ConnectErrorCode errorCode, bool notifyUser = true)
        {
            HandleError(exception, null, ConnectErrorLevel.Error, errorCode, notifyUser);
        }

        public static void HandleError(this Exception exception, ConnectErrorLevel level, ConnectErrorCode errorCode, bool notifyUser = true)
        {
            HandleError(exception, null, level, errorCode, notifyUser);
        }

        /// <summary>
        /// Logs the exception with its stack; the user sees the message (or the exception's own)
        /// unless notifyUser is false. An unset level is Error, an unset notifyUser is true.
        /// </summary>
        public static void HandleError(this Exception exception, string message = null, ConnectErrorLevel? level = null,
            ConnectErrorCode? errorCode = null, bool? notifyUser = null, bool needsUserLogInReport = false)
        {
            var lvl = level ?? ConnectErrorLevel.Error;
            Log(errorCode, (message == null ? "" : message + " ") + exception, lvl);
            if (notifyUser ?? true)
                Show(message ?? exception?.Message, lvl == ConnectErrorLevel.Error ? MessageBoxIcon.Error
                    : lvl == ConnectErrorLevel.Warning ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
        }

        private static void Log(ConnectErrorCode? errorCode, string message, ConnectErrorLevel level)
        {
            try
            {
                var rrLevel = level == ConnectErrorLevel.Error ? ErrorLevel.ERROR : level == ConnectErrorLevel.Warning ? ErrorLevel.WARNING : ErrorLevel.INFO;
                var code = (errorCode ?? ConnectErrorCode.None).ToString();
                ErrorHandler.HandleError(code, message, rrLevel, false, MessageViewMethod.None);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(level + ": " + message + " (" + e.Message + ")");
            }
        }

        private static void Show(string message, MessageBoxIcon icon)
        {
            try
            {
                MessageBox.Show(message, ConfigManager.DialogTitle ?? "BelviLix Connect", MessageBoxButtons.OK, icon);
            }
            catch (Exception e)
            {
                // No display to show the box on: the message stays in the log only.
                System.Diagnostics.Trace.WriteLine("Message not shown (" + e.Message + "): " + message);
            }
        }
    }
}
