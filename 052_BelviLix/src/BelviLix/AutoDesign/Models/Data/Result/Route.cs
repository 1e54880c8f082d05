using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;

namespace BelviLix.AutoDesign.Models.Data.Result
{
    /// <summary>
    /// Data contract for one route; it is written as a connection type, an optional route type and
    /// an ordered list of segments, and its length is worked out from those segments.
    /// </summary>
    [DataContract(Name = "Route", Namespace = "", IsReference = false)]
    public class Route : IRoute
    {
        public Route()
        {
            // Segments starts as an empty list so AddSegment and Length work at once; an empty
            // route has Length 0.
            this.Segments = new List<RouteSegment>();
        }

        public Route(ConnectionType conType) : this()
        {
            this.ConnectionType = conType;
        }

        #region Properties used for IO

        /// <summary>
        /// The connection type for this route.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "ConnectionType")]
        public string ConnectionTypeStr
        {
            // The enum goes over the wire as its name, so renaming a ConnectionType member changes
            // the text that is exchanged.
            get => this.ConnectionType.ToString();
            // Unknown, misspelled or null text never throws; it falls back to Undefined. Case is
            // ignored, so "supply" and "Supply" read the same. A numeric string such as "3" is
            // also accepted by Enum.TryParse.
            set => this.ConnectionType = ConnectionType.TryParse(value, true, out ConnectionType v) ? v : Enums.ConnectionType.Undefined;
        }

        /// <summary>
        /// The route type for this route.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "RouteType")]
        public string RouteTypeStr
        {
            get => this.RouteType.ToString();
            // A missing or unreadable route type is read back as Freespace.
            set => this.RouteType = RouteType.TryParse(value, true, out RouteType v) ? v : Enums.RouteType.Freespace;
        }

        #endregion

        #region Properties and methods

        /// <summary>
        /// Returns the length of this route as the total length of its segments.
        /// </summary>
        [IgnoreDataMember]
        public double Length => this.Segments.Sum(rs => rs.Length);
        
        /// <summary>
        /// The base connection type for this route.
        /// </summary>
        [IgnoreDataMember]
        public ConnectionType ConnectionType { get; set; }

        /// <summary>
        /// Type of this route.
        /// </summary>
        [IgnoreDataMember]
        public RouteType RouteType { get; set; }

        /// <summary>
        /// Segments contained within this route.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "Segments")]
        public List<RouteSegment> Segments { get; set; }
        /// <summary>
        /// The interface gets the live list, not a copy, so callers holding it see later additions.
        /// </summary>
        [IgnoreDataMember]
        IEnumerable<IRouteSegment> IRoute.Segments => this.Segments;

        /// <summary>
        /// Add a segment to this route.
        /// </summary>
        public bool AddSegment(RouteSegment seg)
        {
            // No null or duplicate check is made, and it always reports true.
            this.Segments.Add(seg);

            return true;
        }

        /// <summary>
        /// Insert a segment to this route at the specific index.
        /// </summary>
        public bool InsertSegment(int index, RouteSegment seg)
        {
            // List.Insert throws ArgumentOutOfRangeException when index is below 0 or above Count;
            // index equal to Count appends.
            this.Segments.Insert(index, seg);
            return true;
        }
        #endregion
    }
}
