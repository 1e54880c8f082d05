/*
 * Holds one dataset record that Json.NET maps to and from the attributed keys, leaving out null
 * optional fields when writing. The version is stored once, as the raw string VersionId.
 * VersionNumber parses that string on each read and rewrites it on each set, and VersionFormated
 * is a second JSON view routed through VersionNumber, so all three stay in step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

using Newtonsoft.Json;

namespace RenriRix.Data
{
    [DebuggerDisplay("PartClassId={PartClassId} QpdClassId={ClassId} ProductId={ProductId}")]
    public class DatasetEntry
    {
        [JsonProperty("ProductQpdId")]
        public string ProductId { get; set; }
        [JsonProperty("VariantQpdId", NullValueHandling = NullValueHandling.Ignore)]
        public string VariantId { get; set; }
        [JsonProperty("VariantQpdIds", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> VariantIds { get; set; }
        [JsonProperty("ProductRef", NullValueHandling = NullValueHandling.Ignore)]
        public string ProductReference { get; set; }

        [JsonProperty("PartClassId")]
        public uint PartClassId { get; set; }
        [JsonProperty("ClassId")]
        public uint ClassId { get; set; }

        [JsonProperty("DeviceType", NullValueHandling = NullValueHandling.Ignore)]
        public string DeviceType { get; set; }

        [JsonProperty("SizingMode", NullValueHandling = NullValueHandling.Ignore)]
        public short? SizingMode { get; set; }

        [JsonProperty("Version")]
        public string VersionId { get; set; }

        [JsonProperty("VersionFormated")]
        public string VersionFormated
        {
            // Serialized in dotted form, so a VersionId of "2-1-0" comes out as "2.1.0"; it is
            // null when VersionId does not parse.
            get => VersionNumber?.ToString();
            // A null value is ignored, but a non-null value that does not parse sets VersionNumber
            // to null and so clears VersionId.
            set { if (value != null) VersionNumber = Version.TryParse(value, out Version version) ? version : null; }
        }

        [JsonIgnore]
        public Version VersionNumber
        {
            get
            {
                if (!string.IsNullOrEmpty(VersionId))
                {
                    // Dashes are read as dots, so "3-4-1" and "3.4.1" give the same Version.
                    var cleanedVersion = VersionId.Replace('-', '.');
                    // The pattern allows one to four numeric parts and nothing else, but
                    // Version.TryParse still needs at least two, so "7" yields null.
                    if (Regex.IsMatch(cleanedVersion, @"^(\d+\.){0,3}(\d+)$") && Version.TryParse(cleanedVersion, out Version version))
                        return version;
                }

                return null;
            }
            set
            {
                if (value == null)
                {
                    VersionId = null;
                    return;
                }

                var newVersionId = value.ToString();

                // Keeps the dash style of the existing id: with VersionId "1-2", setting 1.3
                // stores "1-3" rather than "1.3".
                if (!string.IsNullOrEmpty(VersionId) && VersionId.Contains('-'))
                    newVersionId = newVersionId.Replace('.', '-');

                VersionId = newVersionId;
            }
        }

        [JsonProperty("ManufacturerName", NullValueHandling = NullValueHandling.Ignore)]
        public string ManufacturerName { get; set; }

        [JsonProperty("ManufacturerAbbr", NullValueHandling = NullValueHandling.Ignore)]
        public string ManufacturerAbbreviation { get; set; }

        [JsonProperty("MarketAreas", NullValueHandling = NullValueHandling.Ignore)]
        public string MarketAreas { get; set; }

        [JsonIgnore]
        public string ManufacturerRef { get; set; }
    }
}
