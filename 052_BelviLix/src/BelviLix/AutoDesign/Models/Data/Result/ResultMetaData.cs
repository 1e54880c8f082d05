using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;

namespace BelviLix.AutoDesign.Models.Data.Result
{
    /// <summary>
    /// Data contract for what a result refers to: its design domain and the 2D coordinate system used.
    /// </summary>
    [DataContract(Name = "ResultMetaData", Namespace = "", IsReference = false)]
    public class ResultMetaData : IResultMetaData
    {
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "DesignDomain")]
        public string DesignDomainStr
        {
            get => this.DesignDomain.ToString();
            set => this.DesignDomain = DesignDomain.TryParse(value, true, out DesignDomain v) ? v : Enums.DesignDomain.None;
        }
        [IgnoreDataMember]
        public DesignDomain DesignDomain { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "UsedCoordinateSystem2D")]
        public CoordinateSystem2D UsedCoordinateSystem2D { get; set; }
        [IgnoreDataMember]
        ICoordinateSystem2D IResultMetaData.UsedCoordinateSystem2D => this.UsedCoordinateSystem2D;

        // Read by the feedback metadata (011 FeedbackFactory).
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "StartTime")]
        public System.DateTime? StartTime { get; set; }
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "EndTime")]
        public System.DateTime? EndTime { get; set; }
        [IgnoreDataMember]
        public System.TimeSpan Duration => StartTime.HasValue && EndTime.HasValue ? EndTime.Value - StartTime.Value : System.TimeSpan.Zero;
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "CountryCode")]
        public string CountryCode { get; set; }
    }
}
