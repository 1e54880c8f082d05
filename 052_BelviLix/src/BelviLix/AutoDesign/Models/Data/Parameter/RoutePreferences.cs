using System.Linq;
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;

namespace BelviLix.AutoDesign.Models.Data.Parameter
{
    /// <summary>
    /// Data contract for soft routing preferences.
    /// </summary>
    [DataContract(Name = "RoutePreferences", Namespace = "", IsReference = false)]
    public class RoutePreferences : IRoutePreferences
    {
        /// <summary>
        /// Preference for if bends should be avoided in the route. If AvoidBends is set to NoImpact, RouteOptions.MaxRouteLength will be used to modify routes for lower pressure drop.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "AvoidBends")]
        public string AvoidBendsStr
        {
            // Preferences go over the wire as enum names, so renaming a member changes the text
            // exchanged.
            get => this.AvoidBends.ToString();
            // Missing, null or unknown text means NoImpact, which can alter how MaxRouteLength is
            // applied.
            set => this.AvoidBends = PreferenceImpact.TryParse(value, true, out PreferenceImpact v) ? v : Enums.PreferenceImpact.NoImpact;
        }
        [IgnoreDataMember]
        public PreferenceImpact AvoidBends { get; set; }

        /// <summary>
        /// Preference for whether obstacles should be avoided and kept away from.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "AvoidObstacles")]
        public string AvoidObstaclesStr
        {
            get => this.AvoidObstacles.ToString();
            // Missing, null or unknown text means NoImpact.
            set => this.AvoidObstacles = PreferenceImpact.TryParse(value, true, out PreferenceImpact v) ? v : Enums.PreferenceImpact.NoImpact;
        }
        [IgnoreDataMember]
        public PreferenceImpact AvoidObstacles { get; set; }

        /// <summary>
        /// Preference for whether wall clearance should be utilized or not. Wall clearance is encourage to follow
        /// along walls, when room space is available.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "PreferWalls")]
        public string PreferWallsStr
        {
            get => this.PreferWalls.ToString();
            // Missing, null or unknown text means NoImpact.
            set => this.PreferWalls = PreferenceImpact.TryParse(value, true, out PreferenceImpact v) ? v : Enums.PreferenceImpact.NoImpact;
        }
        [IgnoreDataMember]
        public PreferenceImpact PreferWalls { get; set; }

        /// <summary>
        /// Indicates if spaces should be used to determine a preferred route.
        /// </summary>
        [DataMember(EmitDefaultValue = true, IsRequired = false, Name = "PreferSpaceBoundaries")]
        public bool PreferSpaceBoundaries { get; set; }
    }
}
