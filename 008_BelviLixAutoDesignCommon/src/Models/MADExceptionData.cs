using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using System;
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Common.Models
{
    /// <summary>
    /// Serialized under the contract name "MADParameter" with an empty namespace, so the XML
    /// element name differs from the class name.
    /// </summary>
    [DataContract(IsReference = false, Namespace = "", Name = "MADParameter")]
    public class MADExceptionData : IMADException
    {
        public MADExceptionData() { }


        #region Serializable IMADExceptionProperties


        [DataMember(IsRequired = false, EmitDefaultValue = false, Name = "IsHandled")]
        public bool IsHandled { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false, Name = "ShouldLogException")]
        public bool ShouldLogException
        {
            // True only while the status still calls for action.
            get => LogExceptionStatus.IsActionRequired();
            // Only two states are reachable through this setter; other status values can be set
            // only through LogExceptionStatus.
            set => LogExceptionStatus = value ? HandleErrorStatus.ActionRequired : HandleErrorStatus.NoAction;
        }

        [DataMember(IsRequired = false, EmitDefaultValue = false, Name = "ShouldSendTelemetryException")]
        public bool ShouldSendTelemetryException
        {
            // Same mapping as ShouldLogException: the serialized bool is derived from the status
            // and not stored.
            get => SendTelemetryExceptionStatus.IsActionRequired();
            set => SendTelemetryExceptionStatus = value ? HandleErrorStatus.ActionRequired : HandleErrorStatus.NoAction;
        }

        [DataMember(IsRequired = false, EmitDefaultValue = false, Name = "ShouldReportException")]
        public bool ShouldReportException
        {
            // Same mapping as ShouldLogException, applied to the report status.
            get => ReportExceptionStatus.IsActionRequired();
            set => ReportExceptionStatus = value ? HandleErrorStatus.ActionRequired : HandleErrorStatus.NoAction;
        }

        [DataMember(IsRequired = false, EmitDefaultValue = false, Name = "ShouldShowException")]
        public bool ShouldShowException
        {
            // Same mapping as ShouldLogException, applied to the show status.
            get => ShowExceptionStatus.IsActionRequired();
            set => ShowExceptionStatus = value ? HandleErrorStatus.ActionRequired : HandleErrorStatus.NoAction;
        }

        /// <summary>
        /// A long code which includes the following hyphen separated parts altogether in the displayed order: 
        /// Level _ Software abbreviation _ Module abbreviation _ Error code.
        /// </summary>
        [DataMember(IsRequired = true, EmitDefaultValue = false, Name = "ErrorCode")]
        public string ErrorCode { get; set; }

        /// <summary>
        /// Level of the error. Critical, Error, Warning or Info.
        /// </summary>
        [DataMember(IsRequired = true, EmitDefaultValue = false, Name = "Level")]
        public string LevelStr
        {
            // The "G" format writes the enum name, so a round trip through LevelStr keeps the
            // level.
            get => Level.ToString("G");
            // Parsing ignores case, and an unknown, empty or null value falls back to Error
            // instead of throwing.
            set => Level = Enum.TryParse<ErrorLevel>(value, true, out var level) ? level : ErrorLevel.Error;
        }

        /// <summary>
        /// A friendly message explaining what went wrong, localized.
        /// </summary>
        [DataMember(IsRequired = true, EmitDefaultValue = false, Name = "FriendlyMessage")]
        public string FriendlyMessage { get; set; }

        /// <summary>
        /// A message explaining what happened.
        /// </summary>
        [DataMember(IsRequired = true, EmitDefaultValue = false, Name = "Message")]
        public string Message { get; set; }

        /// <summary>
        /// A message aimed at software developers and devops what the root cause was and other technical information.
        /// </summary>
        [DataMember(IsRequired = true, EmitDefaultValue = false, Name = "DeveloperMessage")]
        public string DeveloperMessage { get; set; }

        /// <summary>
        /// A string like "[LEVEL_AA_BB_CCC]: DateTime for software AA.BB and error CCC|FriendlyMessage|Message|DeveloperMessage|StackTrace".
        /// </summary>
        [DataMember(IsRequired = true, EmitDefaultValue = false, Name = "AsString")]
        public string AsString { get; set; }


        #endregion




        #region IMADExceptionProperties

        /// <summary>
        /// Not serialized directly; it travels as the LevelStr "Level" string.
        /// </summary>
        [IgnoreDataMember]
        public ErrorLevel Level { get; set; } = ErrorLevel.Error;

        /// <summary>
        /// Defaults to the UTC creation time, and deserialization may overwrite it with the stored
        /// value.
        /// </summary>
        [DataMember(IsRequired = true, EmitDefaultValue = false, Name = "Timestamp")]
        public DateTime Timestamp { get; set; } = DateTime.UtcNow;

        [IgnoreDataMember]
        public HandleErrorStatus LogExceptionStatus { get; set; }

        [IgnoreDataMember]
        public HandleErrorStatus SendTelemetryExceptionStatus { get; set; }

        [IgnoreDataMember]
        public HandleErrorStatus ShowExceptionStatus { get; set; }

        [IgnoreDataMember]
        public HandleErrorStatus ReportExceptionStatus { get; set; }

        #endregion


        #region Methods

        /// <summary>
        /// Returns AsString as set, which is null until a caller assigns it.
        /// </summary>
        public override string ToString()
        {
            return AsString;
        }

        #endregion
    }
}
