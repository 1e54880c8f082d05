/*
 * Models the JSON stored in a product's CustomData string, which the insert commands deserialize
 * with Newtonsoft.Json. Of its properties, those commands read only Accessories.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DalneNex.Connect.AutoCAD.FenmeRen
{
    public class CustomData
    {
        public const string ExhaustPart = "Exhaust";
        public const string OutdoorPart = "Outdoor";
        public const string RoofDuctPart = "RoofDuct";

        /// <summary>
        /// Each JsonProperty names its property explicitly, so the JSON keys stay fixed even if a
        /// C# property is renamed.
        /// </summary>
        [JsonProperty("PartType")]
        public string PartType { get; set; }

        [JsonProperty("UserCode")]
        public string UserCode { get; set; }

        [JsonProperty("HeightLevel")]
        public string HeightLevel { get; set; }

        [JsonProperty("AirFlow")]
        public string AirFlow { get; set; }

        [JsonProperty("SystemId")]
        public string SystemId { get; set; }

        [JsonProperty("Accessories")]
        public List<Accessory> Accessories { get; set; }
    }

    /// <summary>
    /// Pairs a user-variable name with a product. The insert commands turn a list of these into a
    /// dictionary, so each Variable must be unique and non-null.
    /// </summary>
    public class Accessory
    {
        public const string BasePlateAccessory = "UserVar1";
        public const string BaseConnectionAccessory = "UserVar2";
        public const string ConnectionPlateAccessory = "UserVar3";
        public const string ProductSafetyAccessory = "UserVar4";

        [JsonProperty("Variable")]
        public string Variable { get; set; }

        [JsonProperty("Product")]
        public string Product { get; set; }
    }
}
