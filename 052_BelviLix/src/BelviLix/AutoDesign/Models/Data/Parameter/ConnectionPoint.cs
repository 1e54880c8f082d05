/*
 * A route point that also carries a connection type and is exchanged through a data contract. The
 * type is kept as a ConnectionType enum but written and read as its name string through TypeStr,
 * so the two properties always show one value.
 */
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models.Data.Parameter
{
    [DataContract(Name = "ConnectionPoint", Namespace = "", IsReference = false)]
    public class ConnectionPoint : RoutePoint, IConnectionPoint
    {
        public ConnectionPoint() { }

        public ConnectionPoint(ConnectionType type, Vector3 position, Vector3 direction) : base(position, direction)
        {
            this.Type = type;
        }

        /// <summary>
        /// Type of this connection point, for example Supply, Return, etc.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "Type")]
        public string TypeStr
        {
            // Writes the enum member name, so reading it back through the setter gives the same
            // member.
            get => this.Type.ToString();
            // Parsing ignores case; a null, empty or unrecognized name gives Undefined instead of
            // throwing.
            set => this.Type = ConnectionType.TryParse(value, true, out ConnectionType v) ? v : Enums.ConnectionType.Undefined;
        }
        /// <summary>
        /// Kept out of the contract so that only the string form is written.
        /// </summary>
        [IgnoreDataMember]
        public ConnectionType Type { get; set; }
    }
}
