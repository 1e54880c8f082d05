using System;
using Newtonsoft.Json;
using RenriRix.Utils.QPD.Extensions;

namespace RenriRix.Utils.QPD.Data
{
    /// <summary>One attribute of a product database record: its id, name, type and value.</summary>
    public class ProductAttribute
    {
        [JsonProperty("Id")]
        public short AttributeID { get; private set; }
        [JsonProperty("Name")]
        public string Name { get; private set; }
        [JsonIgnore]
        public Type Type { get; private set; }
        [JsonProperty("Value")]
        public object Value { get => value; private set => SetValue(value); }
        [JsonIgnore]
        public bool IsValueSet { get; private set; }

        private object value;

        [JsonIgnore]
        public bool IsSimpleType => Type != null && Type.IsSimpleTypeInQpd();
        [JsonIgnore]
        public bool IsArray => Type != null && Type.IsArrayInQpd();
        [JsonIgnore]
        public Type ElementType => Type?.GetElementTypeInQpd();
        [JsonIgnore]
        public bool IsComplexType => Type != null && Type.IsComplexTypeInQpd();

        [JsonConstructor]
        private ProductAttribute()
        {
        }

        public ProductAttribute(short attributeID, string name)
        {
            AttributeID = attributeID;
            Name = name;
        }

        public ProductAttribute(short attributeID, string name, Type type) : this(attributeID, name)
        {
            Type = type;
        }

        /// <summary>Sets the value; the type is the given one, else the value's own type.</summary>
        public void SetValue(object value, Type type = null)
        {
            this.value = value;
            Type = type == null || type == typeof(object) || type == typeof(Array) ? value?.GetType() ?? type ?? Type : type;
            IsValueSet = true;
        }

        /// <summary>Sets the value with the type it is given as (also for a null value).</summary>
        public void SetValue<T>(T value) => SetValue(value, typeof(T));

        public T GetValue<T>()
        {
            return (T)Value;
        }

        public override string ToString() => $"{AttributeID} {Name}={Value}";
    }
}
