/*
 * Serializable error payload written under the contract name "MADParameter". Each Should… boolean
 * is a facade over a HandleErrorStatus, and LevelStr is a text facade over Level. Only the facades
 * carry DataMember, so statuses and the level travel in boolean or string form. ToString returns
 * the preformatted AsString text.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Common.Models
{
    [DataContract(IsReference = false, Name = "MADParameter", Namespace = "")]
    internal class MADExceptionData : IMADException
    {
        /// <summary>
        /// EmitDefaultValue false means a false IsHandled is left out of the serialized output
        /// entirely.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "IsHandled")]
        public bool IsHandled { get; set; } = false;

        /// <summary>
        /// Writing true stores Required and false stores ToBeIgnored, so after any set the status
        /// is one of those two; reading reports whatever IsActionRequired says about the stored
        /// status.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "ShouldLogException")]
        public bool ShouldLogException { get => LogExceptionStatus.IsActionRequired(); set => LogExceptionStatus = value ? HandleErrorStatus.Required : HandleErrorStatus.ToBeIgnored; }

        [IgnoreDataMember]
        public HandleErrorStatus LogExceptionStatus { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "ShouldReportException")]
        public bool ShouldReportException { get => ReportExceptionStatus.IsActionRequired(); set => ReportExceptionStatus = value ? HandleErrorStatus.Required : HandleErrorStatus.ToBeIgnored; }

        [IgnoreDataMember]
        public HandleErrorStatus ReportExceptionStatus { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "ShouldShowException")]
        public bool ShouldShowException { get => ShowExceptionStatus.IsActionRequired(); set => ShowExceptionStatus = value ? HandleErrorStatus.Required : HandleErrorStatus.ToBeIgnored; }

        [IgnoreDataMember]
        public HandleErrorStatus ShowExceptionStatus { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "ShouldSendTelemetryException")]
        public bool ShouldSendTelemetryException { get => SendTelemetryExceptionStatus.IsActionRequired(); set => SendTelemetryExceptionStatus = value ? HandleErrorStatus.Required : HandleErrorStatus.ToBeIgnored; }

        [IgnoreDataMember]
        public HandleErrorStatus SendTelemetryExceptionStatus { get; set; }

        /// <summary>
        /// With IsRequired true and EmitDefaultValue false, DataContractSerializer throws when this
        /// member is null on writing or absent on reading; the same holds for the other required
        /// members.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "ErrorCode")]
        public string ErrorCode { get; set; }

        /// <summary>
        /// Parsing ignores case, so "error" yields ErrorLevel.Error; null or unrecognised text
        /// falls back to Error rather than failing.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "Level")]
        public string LevelStr { get => Level.ToString("G"); set => Level = Enum.TryParse(value, true, out ErrorLevel level) ? level : ErrorLevel.Error; }

        [IgnoreDataMember]
        public ErrorLevel Level { get; set; } = ErrorLevel.Error;

        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "Timestamp")]
        public DateTime Timestamp { get; set; } = DateTime.UtcNow;

        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "FriendlyMessage")]
        public string FriendlyMessage { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "Message")]
        public string Message { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "DeveloperMessage")]
        public string DeveloperMessage { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "AsString")]
        public string AsString { get; set; }

        [SuppressMessage("", "S4144:IMADException should not be a duplication of IMADException")]
        public override string ToString()
        {
            // Returns null when AsString was never set.
            return AsString;
        }
    }
}
