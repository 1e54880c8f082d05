/*
 * Data shapes for the cloud product selection: the product record, a browse result and a feature
 * switch notice, all mapped to JSON names through Json.NET attributes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenriRix.Data.Cloud
{
    /// <summary>
    /// The product record as the cloud product selection returns it: identifiers and the
    /// references from which the product's attachments are downloaded.
    /// </summary>
    public class ProductDataCloud
    {
        /// <summary>
        /// NullValueHandling.Ignore leaves null properties out when the record is serialized. It
        /// also skips JSON nulls when the record is read, so such a property keeps its current
        /// value.
        /// </summary>
        [JsonProperty("ProductId", NullValueHandling = NullValueHandling.Ignore)]
        public string ProductID { get; set; }

        [JsonProperty("VariantId", NullValueHandling = NullValueHandling.Ignore)]
        public string VariantID { get; set; }

        /// <summary>
        /// A value type, so Ignore never omits it on writing; a JSON null is skipped and 0 remains.
        /// </summary>
        [JsonProperty("PartClassId", NullValueHandling = NullValueHandling.Ignore)]
        public uint PartClassID { get; set; }

        [JsonProperty("ProductRef", NullValueHandling = NullValueHandling.Ignore)]
        public string ProductReference { get; set; }

        [JsonProperty("VariantRef", NullValueHandling = NullValueHandling.Ignore)]
        public string VariantReference { get; set; }

        [JsonProperty("AttachmentRef", NullValueHandling = NullValueHandling.Ignore)]
        public string AttachmentReference { get; set; }

        [JsonProperty("ManufacturerRef", NullValueHandling = NullValueHandling.Ignore)]
        public string ManufacturerReference { get; set; }

        [JsonProperty("RfaAttachmentRefs", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> RfaAttachmentRefs { get; set; }

        [JsonProperty("IsFamilyInsert")]
        public bool IsFamilyInsert { get; set; }

        [JsonProperty("DalneNexTokenSchema", NullValueHandling = NullValueHandling.Ignore)]
        public string DalneNexTokenSchema { get; set; }

        [JsonProperty("DalneNexToken", NullValueHandling = NullValueHandling.Ignore)]
        public string DalneNexToken { get; set; }

        /// <summary>
        /// Left out of the JSON in both directions; being virtual, a subclass may compute it.
        /// </summary>
        [JsonIgnore]
        public virtual string Code { get; set; }
    }

    public class BrowseResult
    {
        /// <summary>
        /// Pairs the outcome of a browse call with the products it returned.
        /// </summary>
        public Enums.BelviLixApiResultType Result { get; set; }
        public RenriRix.Data.ProductDataSet ProductDataSet { get; set; }
    }

    /// <summary>The feature a browsing session switched from or to.</summary>
    public class OperationSwitchInfo
    {
        /// <summary>
        /// A lowercase key in the JSON, unlike the PascalCase names of the product record.
        /// </summary>
        [JsonProperty("featurekey")]
        public string FeatureKey { get; set; }
    }
}
