/*
 * Terminal adds a device type and its connection points to the Id, Description, Geometry and
 * Weight it inherits from LabeledSpaceObjectBase. The type goes over the wire as its name through
 * TypeStr, while code reads the enum through Type.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;

namespace BelviLix.AutoDesign.Models.Data.Parameter
{
    /// <summary>
    /// Labeled space object for a device that routes connect to, through its connection points.
    /// </summary>
    [DataContract(Name = "Terminal", Namespace = "", IsReference = false)]
    public class Terminal : LabeledSpaceObjectBase, ITerminal
    {
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "Type")]
        public string TypeStr
        {
            get => this.Type.ToString();
            // Case is ignored, and a name that matches no TerminalType becomes None instead of
            // failing deserialization.
            set => this.Type = TerminalType.TryParse(value, true, out TerminalType v) ? v : Enums.TerminalType.None;
        }
        [IgnoreDataMember]
        public TerminalType Type { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "ConnectionPoints")]
        public List<ConnectionPoint> ConnectionPoints { get; set; }
        /// <summary>
        /// The same list instance seen as IConnectionPoint items; null stays null.
        /// </summary>
        [IgnoreDataMember]
        IEnumerable<IConnectionPoint> ITerminal.ConnectionPoints => this.ConnectionPoints;
    }
}
