/*
 * Serializable metadata about a routing result. Enum-valued members travel as their names through
 * string properties, and the enum properties that code reads stay out of the contract. Success and
 * Duration are computed from stored values and are not serialized. The interface members return
 * the concrete coordinate system and metrics typed as their interfaces.
 */
using System;
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;

namespace BelviLix.AutoDesign.Models.Data.Result
{
    /// <summary>
    /// Data contract for what a result refers to: its design domain, region, the 2D coordinate system used,
    /// its outcome and timing.
    /// </summary>
    [DataContract(Name = "ResultMetaData", Namespace = "", IsReference = false)]
    public class ResultMetaData : IResultMetaData
    {
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "DesignDomain")]
        public string DesignDomainStr
        {
            get => this.DesignDomain.ToString();
            // The getter always returns a name, so even None is written despite EmitDefaultValue
            // false. On read, case is ignored and an unknown name gives None.
            set => this.DesignDomain = DesignDomain.TryParse(value, true, out DesignDomain v) ? v : Enums.DesignDomain.None;
        }
        [IgnoreDataMember]
        public DesignDomain DesignDomain { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "CountryCode")]
        public string CountryCode { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "UsedCoordinateSystem2D")]
        public CoordinateSystem2D UsedCoordinateSystem2D { get; set; }
        /// <summary>
        /// Returns the same concrete instance, so the contract keeps the concrete type while
        /// IResultMetaData sees ICoordinateSystem2D.
        /// </summary>
        [IgnoreDataMember]
        ICoordinateSystem2D IResultMetaData.UsedCoordinateSystem2D => this.UsedCoordinateSystem2D;

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "Result")]
        public string ResultStr
        {
            get => this.Result.ToString();
            // The fallback here is ResultCode.NONE, written in capitals. Any name that does not
            // parse reads as that value.
            set => this.Result = ResultCode.TryParse(value, true, out ResultCode v) ? v : Enums.ResultCode.NONE;
        }
        [IgnoreDataMember]
        public ResultCode Result { get; set; }

        /// <summary>
        /// True for a successful or partially successful result.
        /// </summary>
        [IgnoreDataMember]
        public bool Success => this.Result.IsSuccess();

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "StartTime")]
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// Used with StartTime for Duration. 10:00:00 to 10:00:30 gives 30 seconds, and an EndTime
        /// before StartTime gives a negative span, because nothing checks their order.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "EndTime")]
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Zero unless both times are set.
        /// </summary>
        [IgnoreDataMember]
        public TimeSpan Duration => StartTime.HasValue && EndTime.HasValue ? EndTime.Value - StartTime.Value : TimeSpan.Zero;

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "PerformanceMetrics")]
        public RoutingPerformanceMetrics PerformanceMetrics { get; set; }
        [IgnoreDataMember]
        IRoutingPerformanceMetrics IResultMetaData.PerformanceMetrics => this.PerformanceMetrics;
    }
}
