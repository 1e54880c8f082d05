using Newtonsoft.Json;

namespace RenriRix.Data.Common
{
    /// <summary>How the products of a set go together (a package or a batch).</summary>
    public class ProductPackageInfo
    {
        [JsonProperty("Type")]
        public Enums.ProductPackageType ProductPackageType { get; set; }
    }
}
