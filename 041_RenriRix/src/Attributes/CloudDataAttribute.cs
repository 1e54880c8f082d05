using System;

namespace RenriRix.Attributes
{
    public enum CloudDataType
    {
        Product,
        Variant
    }

    /// <summary>
    /// Marks a ProductData property that is filled from the cloud's product record: the record
    /// of the product or of the variant, and the name of the record's property that holds it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class CloudDataAttribute : Attribute
    {
        public CloudDataType Type { get; }
        public string SourceName { get; }

        public CloudDataAttribute(CloudDataType type, string sourceName)
        {
            Type = type;
            SourceName = sourceName;
        }
    }
}
