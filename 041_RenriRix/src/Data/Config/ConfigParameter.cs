using System;

namespace RenriRix.Data.Config
{
    /// <summary>Versions and platform sent to the cloud when the configuration is loaded.</summary>
    public class ConfigParameter
    {
        public Version ConnectVersion { get; set; }
        public Version BelviLixVersion { get; set; }
        public Version PlatformVersion { get; set; }
        public string PlatformID { get; set; }
    }
}
