/*
 * An obstacle in the labelled space model whose kind is held as an ObstacleType enum and exchanged
 * in the data contract as its name string.
 */
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;

namespace BelviLix.AutoDesign.Models.Data.Parameter
{
    [DataContract(Name = "Obstacle", Namespace = "", IsReference = false)]
    public class Obstacle : LabeledSpaceObjectBase, IObstacle
    {
        /// <summary>
        /// The type of this obstacle.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "Type")]
        public string TypeStr
        {
            get => this.Type.ToString();
            // Parsing ignores case; null, empty or unknown names fall back to ObstacleOnly rather
            // than failing the read.
            set => this.Type = ObstacleType.TryParse(value, true, out ObstacleType v) ? v : Enums.ObstacleType.ObstacleOnly;
        }
        [IgnoreDataMember]
        public ObstacleType Type { get; set; }
    }
}
