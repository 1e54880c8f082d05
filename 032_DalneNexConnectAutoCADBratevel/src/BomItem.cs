/*
 * Holds one bill-of-materials row, written to JSON by Newtonsoft.Json under the given property
 * names. Type is set to either the Radiator or the ConnectionSet constant, Handle stays out of the
 * JSON, and Power is written only for radiator rows.
 */
using Newtonsoft.Json;

namespace DalneNex.Connect.AutoCAD.Bratevel
{
    public class BomItem
    {
        public const string Radiator = "Radiator";
        public const string ConnectionSet = "Connection Set";
        [JsonProperty("Type")]
        public string Type { get; set; }
        [JsonProperty("Manufacturer")]
        public string Manufacturer { get; set; }
        [JsonProperty("SystemName")]
        public string SystemName { get; set; }
        [JsonProperty("ProductCode")]
        public string ProductCode { get; set; }
        [JsonProperty("Size")]
        public string ProductSize { get; set; }
        [JsonProperty("Power")]
        public int Power { get; set; }
        [JsonProperty("ConnectedTo")]
        public string ConnectedTo { get; set; }
        [JsonIgnore]
        public string Handle { get; set; }

        /// <summary>
        /// Json.NET calls ShouldSerializePower by naming convention, so connection-set rows leave
        /// out Power, which stays 0 for them.
        /// </summary>
        public bool ShouldSerializePower()
        {
            return Type == Radiator;
        }
    }
}
