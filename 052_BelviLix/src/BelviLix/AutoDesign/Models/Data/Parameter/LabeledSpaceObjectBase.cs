using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;

namespace BelviLix.AutoDesign.Models.Data.Parameter
{
    /// <summary>
    /// Base of the objects in a space: an id, a description, a geometry and a routing weight.
    /// </summary>
    [DataContract(Name = "LabeledSpaceObjectBase", Namespace = "", IsReference = false)]
    public abstract class LabeledSpaceObjectBase : ISpaceObjectBase, ILabeledObjectBase, IWeighable
    {
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "Id")]
        public string Id { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "Description")]
        public string Description { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "Geometry")]
        public Geometry Geometry { get; set; }
        [IgnoreDataMember]
        IGeometry ISpaceObjectBase.Geometry => this.Geometry;

        /// <summary>
        /// Routing cost weight, set while the parameter is prepared.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "Weight")]
        public float Weight { get; set; }
    }
}
