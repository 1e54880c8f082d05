using System.Collections.Generic;
using Newtonsoft.Json;
using RenriRix.Utils.QPD.Data;

namespace RenriRix.Data.Additional
{
    /// <summary>Data the selection tool sends with a product besides the product itself.</summary>
    public class AdditionalData
    {
        [JsonProperty("UserCode", NullValueHandling = NullValueHandling.Ignore)]
        public string UserCode { get; set; }

        [JsonProperty("Position", NullValueHandling = NullValueHandling.Ignore)]
        public PositionData Position { get; set; }

        [JsonProperty("VentilationData", NullValueHandling = NullValueHandling.Ignore)]
        public VentilationData VentilationData { get; set; }
    }

    public class PositionData
    {
        [JsonProperty("Height")]
        public double Height { get; set; }
    }

    public class VentilationData
    {
        [JsonProperty("AirFlow")]
        public float AirFlow { get; set; }

        [JsonProperty("SystemData", NullValueHandling = NullValueHandling.Ignore)]
        public SystemData SystemData { get; set; }
    }

    public class SystemData
    {
        [JsonProperty("Id")]
        public string Id { get; set; }
    }

    /// <summary>
    /// Changes the selection tool made to one entry of the product database: the entry's
    /// original id, an optional new id, and the attribute values to write.
    /// </summary>
    public class EntryModification
    {
        [JsonProperty("ClassId")]
        public uint ClassID { get; set; }

        [JsonProperty("OriginalId")]
        public string OriginalID { get; set; }

        [JsonProperty("NewId", NullValueHandling = NullValueHandling.Ignore)]
        public string NewID { get; set; }

        [JsonProperty("Attributes")]
        public List<ProductAttribute> ProductAttributes { get; set; } = new List<ProductAttribute>();
    }
}
