/*
 * Small data carriers passed between the controller, the cloud web app and the host, some of them
 * mapped to lowercase JSON names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using RenriRix.Interfaces;

namespace RenriRix.Data
{
    /// <summary>The application the cloud web app is opened for.</summary>
    public class ApplicationInfo
    {
        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("platform")]
        public string Platform { get; set; }

        [JsonProperty("platforms")]
        public List<string> Platforms { get; set; }

        [JsonProperty("version")]
        public int Version { get; set; }
    }

    /// <summary>Raw data posted with the browser request.</summary>
    public class PostData
    {
        /// <summary>
        /// Holds the bytes unchanged; no encoding is assumed here.
        /// </summary>
        public byte[] Raw { get; set; }
    }

    public class BelviLixDatasetInfo : IMagiCloudBelviLixDatasetInfo
    {
        [JsonProperty("datasetid")]
        public string DatasetId { get; set; }

        /// <summary>
        /// Not part of the JSON; true only when an id is present and non-empty.
        /// </summary>
        [JsonIgnore]
        public bool HasDatasetInfoAvailable => !string.IsNullOrEmpty(DatasetId);
    }

    /// <summary>What the host hands to ConfigManager.InitializeRuntime.</summary>
    public class ControllerRuntimeInfo
    {
        /// <summary>
        /// Combined with the user temp folder into Path.GALSARENTempPath; an empty value keeps the
        /// default RenriRix folder.
        /// </summary>
        public string TempDirName { get; set; }
        public string DialogTitle { get; set; }
        /// <summary>
        /// Names the shared browser engine; when null, the engine name falls back to renririx.
        /// </summary>
        public string EOWPNamePrefix { get; set; }
        /// <summary>
        /// A null value leaves the controller type Unknown.
        /// </summary>
        public Report.ReportApplicationInfo Application { get; set; }
        public Report.ReportApplicationInfo BelviLix { get; set; }
        public Report.ReportApplicationInfo Platform { get; set; }
    }
}
