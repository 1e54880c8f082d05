/*
 * Builds the request body for fetching product data by id. Size is not stored: it always equals
 * the number of distinct ids in the set written as ProductIds.
 */
using MagiQpdSrv;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RenriRix.Data.PartnerApi
{
  public class GetProductDatasArgs
  {
    [JsonProperty("From")]
    public int From { get; set; }
    [JsonProperty("Size")]
    public int Size { get { return ProductReferenceGuids.Count; } }

    [JsonProperty("ProductIds")]
    public HashSet<string> ProductReferenceGuids { get; set; } = new HashSet<string>();
  }
}
