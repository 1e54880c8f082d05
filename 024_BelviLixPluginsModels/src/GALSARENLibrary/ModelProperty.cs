// A named model property kept as invariant text, with its caption, unit and read-only flag.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace GALSARENLibrary
{
    [DataContract]
    public class ModelProperty
    {
        public ModelProperty()
        {
        }

        public ModelProperty(string name, string caption, string value, string unit, string readOnly)
        {
            Name = name;
            Caption = caption;
            Value = value;
            Unit = unit;
            ReadOnly = readOnly;
        }

        [DataMember] [XmlAttribute("name")] public string Name { get; set; }
        [DataMember] [XmlAttribute("caption")] public string Caption { get; set; }
        [DataMember] [XmlAttribute("value")] public string Value { get; set; }
        [DataMember] [XmlAttribute("unit")] public string Unit { get; set; }
        [DataMember] [XmlAttribute("readonly")] public string ReadOnly { get; set; }
    }

    /// <summary>A property of the drawing document a device belongs to.</summary>
    [DataContract]
    public class DocumentProperty : ModelProperty
    {
    }

    public class ModelProperties : List<ModelProperty>
    {
        public bool HasProperty(string name) => Exists(p => p.Name == name);

        /// <summary>The value converted from invariant text, or defaultValue when the property is missing or empty.</summary>
        public T GetPropertyValue<T>(string name, T defaultValue)
        {
            ModelProperty property = Find(p => p.Name == name);
            if (property == null || string.IsNullOrEmpty(property.Value))
            {
                return defaultValue;
            }
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(property.Value);
        }

        /// <summary>Stores the value as invariant text; a missing property is added.</summary>
        public void SetPropertyValue<T>(string name, T value)
        {
            ModelProperty property = Find(p => p.Name == name);
            if (property == null)
            {
                Add(property = new ModelProperty { Name = name });
            }
            property.Value = TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(value);
        }
    }
}
