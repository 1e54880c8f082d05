using System.Globalization;
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;

namespace BelviLix.AutoDesign.Models.Data.Parameter
{
    /// <summary>
    /// Data contract for routing request options; it implements both IOptions and IMLOptions.
    /// </summary>
    [DataContract(Name = "Options", Namespace = "", IsReference = false)]
    public class Options : IOptions, IMLOptions
    {
        /// <summary>
        /// Route configuration options. If the requested RouteConfigurationType is Default, RouteOptions is not required.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "RouteOptions")]
        public RouteOptions RouteOptions { get; set; }
        /// <summary>
        /// Explicit interface members expose the concrete option types through the read-only
        /// interfaces.
        /// </summary>
        [IgnoreDataMember]
        IRouteOptions IOptions.RouteOptions => this.RouteOptions;

        /// <summary>
        /// Preferences for route generation.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "RoutePreferences")]
        public RoutePreferences RoutePreferences { get; set; }
        [IgnoreDataMember]
        IRoutePreferences IOptions.RoutePreferences => this.RoutePreferences;

        /// <summary>
        /// Culture to use, for example "de-DE" for German.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "Culture")]
        public string CultureStr
        {
            // Only the culture name is written, so a null Culture writes nothing.
            get => this.Culture?.Name;
            // Null or empty text sets Culture to null instead of keeping "en". Any other unknown
            // name makes the CultureInfo constructor throw CultureNotFoundException, which fails
            // the read.
            set => this.Culture = string.IsNullOrEmpty(value) ? null : new CultureInfo(value);
        }
        /// <summary>
        /// Culture to use, for example "de-DE" for German. If not specified, English results are generated.
        /// </summary>
        [IgnoreDataMember]
        public CultureInfo Culture { get; set; } = new CultureInfo("en");

        /// <summary>
        /// Two digit ISO 3166-1 country code, for example "US" for USA.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "CountryCode")]
        public string CountryCode { get; set; }

        /// <summary>
        /// The design domain to use for route generation.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "DesignDomain")]
        public string DesignDomainStr
        {
            get => this.DesignDomain.ToString();
            // A domain that cannot be read falls back to Generic.
            set => this.DesignDomain = DesignDomain.TryParse(value, true, out DesignDomain v) ? v : Enums.DesignDomain.Generic;
        }
        [IgnoreDataMember]
        public DesignDomain DesignDomain { get; set; }

        /// <summary>
        /// The mode for the routing viewer UI. The modes support different user cases for viewing and interacting
        /// with the routing solutions.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "ViewerMode")]
        public string ViewerModeStr
        {
            get => this.ViewerMode.ToString();
            // A mode that cannot be read falls back to Review.
            set => this.ViewerMode = ViewerMode.TryParse(value, true, out ViewerMode v) ? v : Enums.ViewerMode.Review;
        }
        [IgnoreDataMember]
        public ViewerMode ViewerMode { get; set; }

        /// <summary>
        /// The title to use in the options UI.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "ViewerTitle")]
        public string ViewerTitle { get; set; }

        /// <summary>
        /// false is written as well, so readers can tell it apart from a missing field.
        /// </summary>
        [DataMember(EmitDefaultValue = true, IsRequired = false, Name = "MLEnabled")]
        public bool MLEnabled { get; set; }
        /// <summary>
        /// MLMeta is never serialized and lives only in memory.
        /// </summary>
        [IgnoreDataMember]
        public object MLMeta { get; set; }

        /// <summary>
        /// Time out for routing requests, in milliseconds.
        /// </summary>
        [DataMember(EmitDefaultValue = true, IsRequired = false, Name = "RoutingTimeoutMs")]
        public int RoutingTimeoutMs { get; set; }
    }
}
