using System;
using System.Collections.Generic;
using System.Globalization;

namespace RenriRix.Utils.QPD.Data
{
    /// <summary>A record of a product database (class id and record id) with its attributes.</summary>
    public class Entry
    {
        private readonly Dictionary<short, ProductAttribute> attributes = new Dictionary<short, ProductAttribute>();

        public uint ClassID { get; }
        public string ID { get; protected set; }

        public Entry(uint classID, string id)
        {
            ClassID = classID;
            ID = id;
        }

        public bool HasAttribute(short attributeID) => attributes.ContainsKey(attributeID);

        /// <summary>Adds an attribute without a value; an existing attribute is replaced.</summary>
        public ProductAttribute AddAttribute(short attributeID, Type type)
        {
            var attr = new ProductAttribute(attributeID, eaid.GetMCName(attributeID), type);
            attributes[attributeID] = attr;
            return attr;
        }

        public void SetAttribute(short attributeID, object value, Type type = null)
        {
            if (!attributes.TryGetValue(attributeID, out var attr))
            {
                attr = new ProductAttribute(attributeID, eaid.GetMCName(attributeID));
                attributes.Add(attributeID, attr);
            }
            attr.SetValue(value, type);
        }

        public IEnumerable<ProductAttribute> GetAttributes() => attributes.Values;
    }

    /// <summary>A group record; its record id is its number.</summary>
    public class Group : Entry
    {
        public int IDNumber { get; }

        public Group(uint classID, int id) : base(classID, FormatID(unchecked((uint)id)))
        {
            IDNumber = id;
        }

        public static string FormatID(uint id) => id.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>A filter on one attribute used when record ids are read.</summary>
    public class AttributeSearchFilter<T>
    {
        public short AttributeID { get; set; }
        public string CompareOperator { get; set; }
        public T Value { get; set; }
    }
}
