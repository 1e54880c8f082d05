using Newtonsoft.Json;
using System;

namespace BelviLix.AutoDesign.Common.Models.Configuration.Online.WebClient;

/// <summary>
/// ⚠️ Cannot inherit/extend <see cref="GeneralRequestArgs"/> due to form serialization procedure at <see cref="RestApiClient"/>.
/// </summary>
public class GetConfigurationRequestArgs
{
    [JsonIgnore]
    public Version Version { get; set; }

    [JsonProperty("Version")]
    public string? VersionStr
    {
        // A null Version serializes as null rather than an empty string.
        get => Version?.ToString();
        set
        {
            // Empty maps to null, but malformed text makes Version.Parse throw.
            Version = string.IsNullOrEmpty(value) ? null
                : Version.Parse(value);
        }
    }
}
