/*
 * Data holder for a kitchen device's name, factor, flows and power.
 */
using Newtonsoft.Json;

namespace DalneNex.Connect.Common.Models
{
    public class KitchenDevice
    {
        /// <summary>
        /// Written to and read from JSON under the key "DeviceName".
        /// </summary>
        [JsonProperty("DeviceName")]
        public string Name { get; set; }

        public int Factor { get; set; }

        public double Flow { get; set; }

        public double TotalFlow { get; set; }

        public double Power { get; set; }
    }
}
