/*
 * Serializable description of the space to route in. Rooms, obstacles and terminals are held as
 * concrete lists, and ISpace also exposes each one as a sequence of interface items. Rooms and
 * Obstacles are required on the wire; Terminals and ColdAreaWidth are optional.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;

namespace BelviLix.AutoDesign.Models.Data.Parameter
{
    /// <summary>
    /// Data contract for the space to route in: its rooms, obstacles and terminals.
    /// </summary>
    [DataContract(Name = "Space", Namespace = "", IsReference = false)]
    public class Space : ISpace
    {
        [DataMember(EmitDefaultValue = true, IsRequired = false, Name = "ColdAreaWidth")]
        public double ColdAreaWidth { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "Rooms")]
        public List<Room> Rooms { get; set; }
        /// <summary>
        /// Returns the same list instance typed as interface items, so a null Rooms list gives null
        /// here.
        /// </summary>
        [IgnoreDataMember]
        IEnumerable<IRoom> ISpace.Rooms => this.Rooms;

        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "Obstacles")]
        public List<Obstacle> Obstacles { get; set; }
        [IgnoreDataMember]
        IEnumerable<IObstacle> ISpace.Obstacles => this.Obstacles;

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "Terminals")]
        public List<Terminal> Terminals { get; set; }
        [IgnoreDataMember]
        IEnumerable<ITerminal> ISpace.Terminals => this.Terminals;
    }
}
