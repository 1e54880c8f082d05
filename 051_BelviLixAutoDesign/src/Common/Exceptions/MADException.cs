using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using System;

namespace BelviLix.AutoDesign.Common.Exceptions
{
	using Interfaces.Exceptions;

	/// <summary>Default Exception class that will be used to throw typed <see cref="ErrorCode"/> <see cref="MADException"/>s.</summary>
	public class MADException : ApplicationException, IMADException
	{
		/// <summary>Constructor that creates a new <see cref="MADException"/>. This will create an IMadException that contains a
		/// unique error code, a Level and basic user friendly and detailed message</summary>
		/// <param name="errorCode">MAD specific error code for unique identification</param>
		/// <param name="friendlyMessage">MAD user friendly message that informs user about the issue</param>
		/// <param name="developerMessage">MAD detail error message that informs the developer about the issue with the product</param>
		/// <param name="level">MAD error message level that the error belongs to</param>
		/// <param name="innerException">Source exception</param>
		public MADException(string errorCode, string friendlyMessage, string developerMessage, ErrorLevel level, Exception innerException = null)
						: base(developerMessage, innerException)
		{
			// All three texts are required; null throws, but empty strings are accepted.
			ErrorCode = errorCode ?? throw new ArgumentNullException(nameof(errorCode));
			FriendlyMessage = friendlyMessage ?? throw new ArgumentNullException(nameof(friendlyMessage));
			DeveloperMessage = developerMessage ?? throw new ArgumentNullException(nameof(developerMessage));
			Level = level;
			// Captured in UTC at construction, not when the exception is thrown or logged.
			Timestamp = DateTime.UtcNow;

			// Runs after Level is set because the default handling flags are derived from it.
			InitializeErrorHandlingStatuses();
		}

		/// <summary>
		/// Defaults: always log; show and send telemetry from Error up; report only from Critical
		/// up. The ordering of the ErrorLevel values decides these.
		/// </summary>
		private void InitializeErrorHandlingStatuses()
		{
			LogExceptionStatus = HandleErrorStatus.ActionRequired;
			ShowExceptionStatus = Level >= ErrorLevel.Error ? HandleErrorStatus.ActionRequired : HandleErrorStatus.NoAction;
			SendTelemetryExceptionStatus = Level >= ErrorLevel.Error ? HandleErrorStatus.ActionRequired : HandleErrorStatus.NoAction;
			ReportExceptionStatus = Level >= ErrorLevel.Fatal ? HandleErrorStatus.ActionRequired : HandleErrorStatus.NoAction;
		}

		#region IMADException implementation

		/// <inheritdoc/>
		public bool IsHandled { get; set; }

		/// <inheritdoc/>
		public bool ShouldLogException
		{
			// The bool view and the status property share one backing value, so setting either one
			// changes both.
			get => LogExceptionStatus.IsActionRequired();
			set => LogExceptionStatus = value ? HandleErrorStatus.ActionRequired : HandleErrorStatus.NoAction;
		}
		/// <inheritdoc/>
		public HandleErrorStatus LogExceptionStatus { get; set; }

		/// <inheritdoc/>
		public bool ShouldReportException
		{
			get => ReportExceptionStatus.IsActionRequired();
			set => ReportExceptionStatus = value ? HandleErrorStatus.ActionRequired : HandleErrorStatus.NoAction;
		}

		/// <inheritdoc/>
		public HandleErrorStatus ReportExceptionStatus { get; set; }

		/// <inheritdoc/>
		public bool ShouldShowException
		{
			get => ShowExceptionStatus.IsActionRequired();
			set => ShowExceptionStatus = value ? HandleErrorStatus.ActionRequired : HandleErrorStatus.NoAction;
		}

		/// <inheritdoc/>
		public HandleErrorStatus ShowExceptionStatus { get; set; }

		/// <inheritdoc/>
		public bool ShouldSendTelemetryException
		{
			get => SendTelemetryExceptionStatus.IsActionRequired();
			set => SendTelemetryExceptionStatus = value ? HandleErrorStatus.ActionRequired : HandleErrorStatus.NoAction;
		}

		/// <inheritdoc/>
		public HandleErrorStatus SendTelemetryExceptionStatus { get; set; }

		/// <inheritdoc/>
		public string ErrorCode { get; }

		/// <inheritdoc/>
		public ErrorLevel Level { get; }

		/// <inheritdoc/>
		public string FriendlyMessage { get; }

		/// <summary>
		/// Explicit implementation that forwards to Exception.Message, which holds the developer
		/// message passed to the base constructor.
		/// </summary>
		string IMADException.Message => Message;

		/// <inheritdoc/>
		public string DeveloperMessage { get; }

		/// <inheritdoc/>
		public DateTime Timestamp { get; }

		/// <summary>
		/// Explicit implementation that exposes the base InnerException through the interface.
		/// </summary>

		#endregion IMADException implementation

		#region override methods

		/// <inheritdoc/>
		public override string ToString() => base.ToString();
		#endregion override methods
	}
}
