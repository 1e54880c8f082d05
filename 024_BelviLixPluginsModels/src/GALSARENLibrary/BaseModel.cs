// Base of the serialized device and project models: an id and a list of named properties.
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace GALSARENLibrary
{
    [DataContract]
    public class BaseModel
    {
        public BaseModel()
            : this(Guid.NewGuid().ToString("N"))
        {
        }

        public BaseModel(string id)
        {
            ID = id;
            Properties = new ModelProperties();
        }

        [DataMember]
        [XmlAttribute("id")]
        public string ID { get; set; }

        [DataMember]
        [XmlArray("Properties")]
        [XmlArrayItem("Property")]
        public ModelProperties Properties { get; set; }
    }
}
