/*
 * HandleException checks the exception's log, show and telemetry statuses in that order and runs
 * each step whose status asks for it. Logging is done here, and its outcome is recorded in
 * LogExceptionStatus. Showing and telemetry leave their statuses to their services. The exception
 * is marked handled whichever steps failed.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Dialogs;

namespace BelviLix.AutoDesign.Common.Services
{
    /// <summary>
    /// Runs the steps an exception's statuses ask for: log it, show it, send it as telemetry.
    /// </summary>
    public class ErrorHandler : IErrorHandler
    {
        public ErrorHandler(ILogger logger, IDialogService dialogs, ITelemetryService telemetry)
        {
            Logger = logger;
            Dialogs = dialogs;
            Telemetry = telemetry;
        }

        private ILogger Logger { get; }
        private IDialogService Dialogs { get; }
        private ITelemetryService Telemetry { get; }

        /// <summary>
        /// The cast picks the interface overload; without it this method would call itself.
        /// </summary>
        public void HandleException(MADException madEx) => HandleException((IMADException)madEx);

        public void HandleException(IMADException madEx)
        {
            if (madEx == null) throw new ArgumentNullException(nameof(madEx));

            if (madEx.LogExceptionStatus.IsActionRequired())
            {
                try
                {
                    // A MADException goes to the overload that also logs its inner exception;
                    // other implementations log only level, code and developer message.
                    if (madEx is MADException ex) Logger.LogException(ex);
                    else Logger.LogException(madEx);
                    madEx.LogExceptionStatus = HandleErrorStatus.Successful;
                }
                catch (Exception)
                {
                    // A logger failure is recorded, not rethrown, so showing and telemetry still
                    // run.
                    madEx.LogExceptionStatus = HandleErrorStatus.Failed;
                }
            }

            // DialogService and TelemetryService check and set the show and telemetry statuses.
            if (madEx.ShowExceptionStatus.IsActionRequired())
            {
                // Dialog failures are swallowed so telemetry and IsHandled still happen.
                try { Dialogs.ShowDialog(madEx); }
                catch (Exception) { }
            }

            if (madEx.SendTelemetryExceptionStatus.IsActionRequired())
            {
                Telemetry.TrySendErrorTelemetry(madEx);
            }

            madEx.IsHandled = true;
        }
    }
}
