using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;

namespace BelviLix.AutoDesign.Models.Data.Parameter
{
    /// <summary>
    /// Data contract for route layout settings.
    /// </summary>
    [DataContract(Name = "RouteOptions", Namespace = "", IsReference = false)]
    public class RouteOptions : IRouteOptions
    {
        /// <summary>
        /// Type of route configuration to use.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "RouteConfigurationType")]
        public string RouteConfigurationTypeStr
        {
            get => this.RouteConfigurationType.ToString();
            // A configuration type that cannot be read falls back to Default, the setting under
            // which the fields below are documented as unused.
            set => this.RouteConfigurationType = RouteConfigurationType.TryParse(value, true, out RouteConfigurationType v) ? v : Enums.RouteConfigurationType.Default;
        }
        [IgnoreDataMember]
        public RouteConfigurationType RouteConfigurationType { get; set; }

        /// <summary>
        /// Coordinate system configuration. Not used if the RouteConfigurationType is Default.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "CoordinateSystem2D")]
        public CoordinateSystem2D CoordinateSystem2D { get; set; }
        /// <summary>
        /// Explicit interface members expose the concrete types through read-only views.
        /// </summary>
        [IgnoreDataMember]
        ICoordinateSystem2D IRouteOptions.CoordinateSystem2D => this.CoordinateSystem2D;

        /// <summary>
        /// Specific starting locations where routes should be generated from, for all diameters and shapes. Not used if
        /// the RouteConfigurationType is Default.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "StartList")]
        public List<RoutePoint> StartList { get; set; }
        /// <summary>
        /// The interface gets the live list, not a copy.
        /// </summary>
        [IgnoreDataMember]
        IEnumerable<IRoutePoint> IRouteOptions.StartList => this.StartList;

        /// <summary>
        /// Specific ending locations where routes should end. Not used if the RouteConfigurationType is Default.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "EndList")]
        public List<RoutePoint> EndList { get; set; }
        /// <summary>
        /// The interface gets the live list, not a copy.
        /// </summary>
        [IgnoreDataMember]
        IEnumerable<IRoutePoint> IRouteOptions.EndList => this.EndList;

        /// <summary>
        /// Minimum distance from a wall to any pipe / duct via. Not used if the RouteConfigurationType is Default.
        /// </summary>
        [DataMember(EmitDefaultValue = true, IsRequired = false, Name = "WallClearance")]
        public double WallClearance { get; set; }

        /// <summary>
        /// Spacing to use between segments. Not used if the RouteConfigurationType is Default.
        /// </summary>
        [DataMember(EmitDefaultValue = true, IsRequired = false, Name = "SegmentSpacing")]
        public double SegmentSpacing { get; set; }

        /// <summary>
        /// Reduced spacing to use between segments. Not used if the RouteConfigurationType is Default.
        /// </summary>
        [DataMember(EmitDefaultValue = true, IsRequired = false, Name = "DenserPatternSegmentSpacing")]
        public double DenserPatternSegmentSpacing { get; set; }

        /// <summary>
        /// Maximum length of a single route. Not used if the RouteConfigurationType is Default.
        /// </summary>
        [DataMember(EmitDefaultValue = true, IsRequired = false, Name = "MaxRouteLength")]
        public double MaxRouteLength { get; set; }

        /// <summary>
        /// Overrides for segment spacing is allowed if necessary. If this is set to true, pipe will attempt routing if distance between obstacles is lesser than spacing,
        /// in such a case spacing computed out of distance between obstacles
        /// E.g. DenserPatternSegmentSpacing is set to 300mm and pipes are separated by 200mm spaces (wall - pipe - pipe - pipe - pipe - wall)
        /// then algorithm will generate 5 pipes instead of throwing path not found
        /// </summary>
        [DataMember(EmitDefaultValue = true, IsRequired = false, Name = "AllowSegmentSpacingOverride")]
        public bool AllowSegmentSpacingOverride { get; set; }
   
        /// <summary>
        /// Boolean indicator on whether or not the room outlines should be fixed to allow for more efficient routing.
        /// Not used if the RouteConfigurationType is Default.
        /// </summary>
        [DataMember(EmitDefaultValue = true, IsRequired = false, Name = "FixRoomOutlines")]
        public bool FixRoomOutlines { get; set; }
    }
}
