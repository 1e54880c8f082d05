using log4net.Config;
using RenroTo.Utils;
using System.Diagnostics;
using log4net;
using RenroTo.Models;
using Trace = System.Diagnostics.Trace;

namespace RenroTo.Utils
{
    /// <summary>
    /// Every entry point writes to trace at information level whatever its severity, then to
    /// log4net at the matching level.
    /// </summary>
    public class ErrorHandler : IErrorHandler
    {

        /// <summary>
        /// One static logger serves all instances, so the factories can create a new ErrorHandler
        /// per call.
        /// </summary>
        static ILog log = LogManager.GetLogger(typeof(ErrorHandler));
        static object locker = new object();

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ErrorHandler() { }

        /// <summary>
        /// Adds fatal error to trace and Log4NetLogger.
        /// </summary>
        /// <param name="error">Adds this exception to error log.</param>
        public void AddFatalError(PException error)
        {
            // A null error or one with an empty message is not logged; only a debug note is
            // written.
            if (error == null || error.Message == string.Empty)
            {
                AddDebug("AddFatalError called with null parameter!");
                return;
            }

            // Add trace
            AddTraceInformation(error);

            // Log4net logger as fatal
            log.Fatal("ErrorHandler - Fatal error: ", error);
        }

        /// <summary>
        /// Adds error to trace and Log4NetLogger.
        /// </summary>
        /// <param name="error">Adds exception to error log.</param>
        public void AddError(PException error)
        {
            if (error == null || error.Message == string.Empty)
            {
                AddDebug("AddError called with null parameter!");
                return;
            }

            // Add trace
            AddTraceInformation(error);

            // Log4net logger as error
            log.Error("ErrorHandler - Error: ", error);
        }

        /// <summary>
        /// Adds warning to trace and Log4NetLogger.
        /// </summary>
        /// <param name="warning">Adds message to error log.</param>
        public void AddWarning(string warning)
        {
            // Only the empty string is caught here; a null warning goes on to the PException
            // constructor.
            if (warning == string.Empty)
            {
                AddDebug("AddWarning called with null parameter!");
                return;
            }

            // The text is wrapped only so AddTraceInformation can take it; log4net gets the plain
            // message with no exception object.
            PException error = new PException(warning);

            // Add trace
            AddTraceInformation(error);

            // Log4net logger as Warn
            log.Warn("ErrorHandler - Warning: " + error.Message);
        }

        /// <summary>
        /// Adds information to trace and Log4NetLogger.
        /// </summary>
        /// <param name="information">Adds message to error log.</param>
        public void AddInformation(string information)
        {
            if (information == string.Empty)
            {
                AddDebug("AddInformation called with null parameter!");
                return;
            }

            PException error = new PException(information);

            // Add trace
            AddTraceInformation(error);

            // Log4net logger as information
            log.Info("ErrorHandler - Information: " + error.Message);
        }

        /// <summary>
        /// Adds debug information to trace and Log4NetLogger.
        /// </summary>
        /// <param name="information">Adds message to error log.</param>
        public void AddDebug(string information)
        {
            // The recursive call below passes non-empty text, so it stops after one level.
            if (information == string.Empty)
            {
                AddDebug("AddDebug called with null parameter!");
                return;
            }

            AddTraceInformation(new PException(information));

            // Log4net logger as Debug
            log.Debug("ErrorHandler - Debug information: " + information);
        }



        /// <summary>
        /// Adds an error trace.
        /// </summary>
        /// <param name="exception">The exception.</param>
        private void AddTraceError(PException exception)
        {
            Trace.TraceError(exception.Message);
            if (exception.InnerException != null)
            {
                Trace.TraceError("InnerException: " + exception.InnerException.Message);
            }
        }

        /// <summary>
        /// Adds an warning trace.
        /// </summary>
        /// <param name="exception">The exception.</param>
        private void AddTraceWarning(PException exception)
        {
            Trace.TraceWarning(exception.Message);
            if (exception.InnerException != null)
            {
                Trace.TraceWarning("InnerException: " + exception.InnerException.Message);
            }
        }

        /// <summary>
        /// Adds an information trace.
        /// </summary>
        /// <param name="exception">The exception.</param>
        private void AddTraceInformation(PException exception)
        {
            // Only the first inner exception's message is traced; deeper inner exceptions and
            // stack traces are not.
            Trace.TraceInformation(exception.Message);
            if (exception.InnerException != null)
            {
                Trace.TraceInformation("InnerException: " + exception.InnerException.Message);
            }
        }
    }
}
