/*
 * A room in the labelled space model with two enum settings, its room type and a route type
 * constraint. Each is exchanged in the data contract as a name string that converts to and from
 * the enum kept in code.
 */
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;

namespace BelviLix.AutoDesign.Models.Data.Parameter
{
    [DataContract(Name = "Room", Namespace = "", IsReference = false)]
    public class Room : LabeledSpaceObjectBase, IRoom
    {
        /// <summary>
        /// The type of this room.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "Type")]
        public string TypeStr
        {
            get => this.Type.ToString();
            // Parsing ignores case; null, empty or unknown names become NonManaged.
            set => this.Type = RoomType.TryParse(value, true, out RoomType v) ? v : Enums.RoomType.NonManaged;
        }

        /// <summary>
        /// The type of route that is either required or enforced for this room.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "RouteTypeConstrain")]
        public string RouteTypeConstrainStr
        {
            get => this.RouteTypeConstrain.ToString();
            // The Freespace fallback applies only when a value is present but cannot be parsed; if
            // the optional member is absent, the setter does not run and the enum keeps its
            // default.
            set => this.RouteTypeConstrain = RouteType.TryParse(value, true, out RouteType v) ? v : Enums.RouteType.Freespace;
        }
        [IgnoreDataMember]
        public RoomType Type { get; set; }
        [IgnoreDataMember]
        public RouteType RouteTypeConstrain { get; set; }
    }
}
