using System;
using Newtonsoft.Json;

namespace DalneNex.Connect.Common.Data
{
    /// <summary>
    /// A feature (command) of a module as the cloud configuration lists it. The JSON fields are read
    /// from the configuration; CommandType, ClassName and CollectObjectHandles are set by the code.
    /// </summary>
    public class ConnectFeatureInfo
    {
        public string Key { get; set; }

        public string ModuleKey { get; set; }

        public string FeatureName { get; set; }

        public string FeatureStackKey { get; set; }

        public string HelpKey { get; set; }

        public string IconUrl { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsVisible { get; set; }

        public bool IsEnabledByDefault { get; set; }

        public bool? UseBelviLixDialogs { get; set; }

        public bool UseToken { get; set; }

        public bool ShouldGetDatasetStream { get; set; }

        public bool ShouldInitDatasetMetaImmediatelyAfterReceivingStream { get; set; }

        [JsonIgnore]
        public Type CommandType { get; set; }

        [JsonIgnore]
        public string ClassName { get; set; }

        [JsonIgnore]
        public bool CollectObjectHandles { get; set; }
    }
}
