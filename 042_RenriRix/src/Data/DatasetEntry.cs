/*
 * Maps one dataset entry to and from JSON, covering product and variant ids, class ids, device and
 * sizing data, version and manufacturer data, with most optional fields left out of the output
 * when null. The version is stored only as text in VersionId. VersionNumber reads that text as a
 * System.Version and writes it back in the same hyphen or dot style. VersionFormated exposes the
 * dotted form of that number, so serialisation emits both the raw and the dotted text.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace RenriRix.Data
{
    /// <summary>
    /// The debugger label shows ClassId under the caption QpdClassId.
    /// </summary>
    [DebuggerDisplay("PartClassId={PartClassId} QpdClassId={ClassId} ProductId={ProductId}")]
    public class DatasetEntry
    {
        #region Product and Variant Identification

        [JsonProperty("ProductQpdId")]
        public string ProductId { get;set; }

        #region Variant
        [JsonProperty("VariantQpdId", NullValueHandling = NullValueHandling.Ignore)]
        public string VariantId { get;set; }

        [JsonProperty("VariantQpdIds", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> VariantIds { get;set; }
        #endregion

        [JsonProperty("ProductRef", NullValueHandling = NullValueHandling.Ignore)]
        public string ProductReference { get;set; }

        #endregion

        #region Class and Version Identification
        [JsonProperty("PartClassId")]
        public uint PartClassId { get;set; }

        [JsonProperty("ClassId")]
        public uint ClassId { get;set; }

        [JsonProperty("DeviceType", NullValueHandling = NullValueHandling.Ignore)]
        public string DeviceType { get;set; }

        [JsonProperty("SizingMode", NullValueHandling = NullValueHandling.Ignore)]
        public short? SizingMode { get;set; }

        [JsonProperty("Version")]
        public string VersionId { get;set; }

        /// <summary>
        /// Serialised as dotted text derived from VersionId; setting unparsable text clears
        /// VersionId, and null leaves it.
        /// </summary>
        [JsonProperty("VersionFormated")]
        public string VersionFormated
        {
            // Yields null whenever VersionNumber cannot read VersionId, and this property has no
            // NullValueHandling, so it is then written as a JSON null.
            get => VersionNumber?.ToString();
            set
            {
                if (value != null)
                    VersionNumber = !System.Version.TryParse(value, out System.Version version) ? null : version;
            }
        }

        [JsonIgnore]
        public System.Version VersionNumber
        {
            get
            {
                if (string.IsNullOrEmpty(VersionId) == false)
                {
                    // VersionId may be like: "1-2-3-4" or "1-2-3", we want to get the number instead.
                    var idAsVersionFormat = VersionId.Replace('-', '.');
                    // The regex allows one to four numeric parts, but Version.TryParse also needs
                    // at least two, so "1-2-3" gives 1.2.3 while "7" or "1-a" gives null.
                    if (Regex.IsMatch(idAsVersionFormat, $"^(\\d+\\.){{0,3}}(\\d+)$") && System.Version.TryParse(idAsVersionFormat, out System.Version version))
                        return version;
                }
                return null;
            }
            set 
            {
                // Clearing the number clears the stored text as well.
                if (value == null)
                {
                    VersionId = null;
                    return;
                }

                // VersionId may be like: "1-2-3-4" or "1-2-3", we want to sets it to the same format as Previous value.
                var idAsVersionFormat = value.ToString();
                // The hyphen style is kept only when the previous text had a hyphen: with "1-2-3"
                // stored, setting 2.0.1 stores "2-0-1", and with nothing or "1.2" stored it stores
                // "2.0.1".
                if (string.IsNullOrEmpty(VersionId) == false && VersionId.Contains('-')) {
                    idAsVersionFormat = idAsVersionFormat.Replace('.', '-');
                }
                VersionId = idAsVersionFormat;
            }
        }
        #endregion

        #region Manufacturer Information
        [JsonProperty("ManufacturerName", NullValueHandling = NullValueHandling.Ignore)]
        public string ManufacturerName { get;set; }

        [JsonProperty("ManufacturerAbbr", NullValueHandling = NullValueHandling.Ignore)]
        public string ManufacturerAbbreviation { get;set; }

        [JsonProperty("MarketAreas", NullValueHandling = NullValueHandling.Ignore)]
        public string MarketAreas { get;set; }

        /// <summary>
        /// Not serialised, so it exists only in memory.
        /// </summary>
        [JsonIgnore]
        public string ManufacturerRef { get; set; }
        #endregion
    }
}
