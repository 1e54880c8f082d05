using RenriRix.Data.Common;
using MagiQpdSrv;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Linq;

namespace RenriRix.Data.PartnerApi
{
  /// <remarks>
  /// If you're using the 'PartnerProductAvailablePostData', cast the result to that
  /// to receive an already parsed data structure.
  /// </remarks>
  public class GetProductDatasResult : List<GetProductDataProduct>
  {
    public GetProductDataProduct GetProduct(string refGuid)
    {
      // Returns the first match, or null when none matches. Null entries are skipped, and a null
      // refGuid matches an entry whose ReferenceGuid is null.
      return this.FirstOrDefault(pd => pd?.ReferenceGuid == refGuid);
    }
  }
  public class GetProductDataProduct
  {
    [JsonProperty("Description")]
    public string Description { get; set; }
    [JsonProperty("Id")]
    public string ReferenceGuid { get; set; }
    [JsonProperty("MagiCloudCode")]
    public string MagiCloudProductCode { get; set; }
    [JsonProperty("QpdId")]
    public string QpdId { get; set; }
    [JsonProperty("Permalink")]
    public string Permalink
    {
      get;set;
    }
  }
}
