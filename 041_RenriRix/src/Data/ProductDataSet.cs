using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenriRix.Data
{
    /// <summary>A set of products selected together (a package or a batch).</summary>
    public class ProductDataSet
    {
        [JsonProperty("Products")]
        public List<ProductData> ProductDataList { get; set; } = new List<ProductData>();

        /// <summary>The product at the index, as the Connect code (031) reads a set.</summary>
        public ProductData this[int index] => ProductDataList[index];

        /// <summary>True when the set holds a product, as the modules ask the set itself.</summary>
        public bool HasProductDatas() => ProductDataList != null && ProductDataList.Count > 0;

        [JsonProperty("PackageInfo", NullValueHandling = NullValueHandling.Ignore)]
        public Common.ProductPackageInfo ProductPackageInfo { get; set; }
    }

    /// <summary>A feature (command) as the cloud configuration lists it.</summary>
    public class FeatureData
    {
        [JsonProperty("Key")]
        public string Key { get; set; }

        [JsonProperty("ModuleKey")]
        public string ModuleKey { get; set; }

        [JsonProperty("FeatureName")]
        public string FeatureName { get; set; }

        [JsonProperty("IsEnabled")]
        public bool IsEnabled { get; set; }

        [JsonProperty("IsVisible")]
        public bool IsVisible { get; set; }

        [JsonProperty("Mode")]
        public Enums.FeatureMode Mode { get; set; }

        [JsonProperty("HelpUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string HelpUrl { get; set; }
    }
}
