/*
 * Data-contract model holding options, space and metadata, with explicit interface members
 * exposing the concrete properties as read-only interface views. Options and Space must be present
 * in serialized form, while MetaData is never serialized. Id is set on construction to a fresh
 * upper-case GUID, but the data-contract serializer skips initializers, so a deserialized instance
 * has only the Id found in the JSON.
 */
using BelviLix.AutoDesign.Models.Data.Parameter;
using BelviLix.AutoDesign.Models.Interfaces;
using System.Runtime.Serialization;
using System;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;

namespace BelviLix.AutoDesign.Models
{
    /*
      The MADParameter class is used to define a run.
    */
    [DataContract(IsReference = false, Name = "MADParameter", Namespace = "")]
    public class MADParameter : IMADParameter, IMADModel
    {
        /// <summary>
        /// With IsRequired true and EmitDefaultValue false, writing a null Options throws instead
        /// of leaving it out.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true)]
        public Options Options { get; set; }
        [IgnoreDataMember]
        IOptions IMADParameter.Options => this.Options;

        [DataMember(EmitDefaultValue = false, IsRequired = true)]
        public Data.Parameter.Space Space { get; set; }
        [IgnoreDataMember]
        Interfaces.Data.Parameter.ISpace IMADParameter.Space => this.Space;

        [IgnoreDataMember]
        Interfaces.Data.Parameter.IParameterMetaData IMADParameter.MetaData => this.MetaData;
        [IgnoreDataMember]
        public Data.Parameter.ParameterMetaData MetaData { get; set; }

        [DataMember(EmitDefaultValue = true, IsRequired = false)]
        public string Id { get; set; } = Guid.NewGuid().ToString("D").ToUpper(); // GUID to be used to trace the request in the host apps
    }
}
