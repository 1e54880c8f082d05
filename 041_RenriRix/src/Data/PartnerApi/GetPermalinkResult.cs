using RenriRix.Data.Cloud;
using RenriRix.Data.Common;
using MagiQpdSrv;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RenriRix.Data.PartnerApi
{
  /// <remarks>
  /// If you're using the 'PartnerProductPermalinkPostData', cast the result to that
  /// to receive an already parsed data structure.
  /// </remarks>
  public class GetPermalinkResult
  {
    [JsonProperty("ProductPermalink")]
    public string ProductPermalink { get; set; }
    [JsonProperty("VariantPermalink")]
    public string VariantPermalink { get; set; }
  }
}
