using System;
using System.IO;
using System.Net.Http;
using System.Text;
using BelviLix.AutoDesign.Common.Models.Configuration;
using BelviLix.AutoDesign.Common.Models.Configuration.Online.WebClient;
using BelviLix.AutoDesign.Common.Utils;

namespace BelviLix.AutoDesign.Common.Services.Configuration.WebClient;

/// <summary>
/// Configuration service online web client.
/// </summary>
public class ConfigurationAPIClient
{
    #region Constructors
    /// <summary>
    /// Constructor using default settings.
    /// </summary>
    public ConfigurationAPIClient(ClientArgs args)
    {
        // Construction fails fast on a missing argument, endpoint or version, so Get never has to
        // handle an unset endpoint.
        if (args == null)
            throw new ArgumentNullException(nameof(args));

        // We should check so the endpoint is not null or empty
        if (string.IsNullOrEmpty(args.Endpoint))
            throw new ArgumentNullException("args.Endpoint", "The given endpoint is null or empty.");

        // Version number must be explicit. Null is probably a mistake. Therefore, we block it instead.
        if (args.Version == null)
            throw new ArgumentNullException("args.Version", "The given version number is null.");

        // Endpoint and version are fixed for the client's lifetime; each Get call builds its
        // address from these two values.
        Endpoint = args.Endpoint;
        Version = args.Version;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Status of the latest online request.
    /// </summary>
    public string? ReasonPhrase { get; private set; }

    private string Endpoint { get; set; }

    private Version Version { get; set; }
    #endregion

    #region Get
    /// <summary>
    /// Get configuration from given endpoint (url).
    /// </summary>
    public MADConfiguration? Get()
    {
        // A null address from GetConfigUrl passes through to the overload below, which returns
        // null instead of throwing.
        return Get(GetConfigUrl());
    }

    /// <summary>
    /// Get configuration from given endpoint (url).
    /// </summary>
    public MADConfiguration? Get(string? url)
    {
        if (url == null)
            return null;

        string? json = GetJson(url);
        if (string.IsNullOrEmpty(json))
            return null;

        // Only a non-empty body reaches deserialization; an empty download or a missing file
        // yields null, not an empty configuration.
        return SerializationUtils.DeserializeFromJSON<MADConfiguration>(json);
    }
    #endregion

    #region Helper methods
    private string? GetConfigUrl()
    {
        string endpoint = Endpoint;
        if (string.IsNullOrEmpty(endpoint))
            return null;

        // An endpoint ending in ".json" (any letter case) is used as is, so a direct file or a
        // local path skips the version parameter.
        if (endpoint.ToLower().EndsWith(".json"))
            return endpoint;

        // Otherwise the requested version travels in the address itself, as a serialized request
        // object.
        string json = SerializationUtils.SerializeToJSON(new GetConfigurationRequestArgs() { Version = Version });
        // Base64 keeps the JSON free of slashes, spaces and quotes, so it fits into a single path
        // segment. For example, the bytes of {"Version":"1.0"} become one alphanumeric segment.
        string param = Convert.ToBase64String(Encoding.UTF8.GetBytes(json)); // This should embed something base64 regardless if it ends as json or img.

        // Exactly one slash separates the endpoint from the parameter, whether or not the endpoint
        // already ends with one.
        return endpoint + (endpoint.EndsWith("/") ? "" : "/") + param;
    }

    private string? GetJson(string url)
    {
        string? json;
        // Only http and https addresses go online; anything else is read as a local file path.
        if (url.ToLower().StartsWith("http://") || url.ToLower().StartsWith("https://"))
            json = GetOnline(url);
        else
            json = GetLocal(url);
        return json;
    }

    private string? GetOnline(string url)
    {
        using HttpClient client = new HttpClient();
        // The call blocks until the response arrives, so Get is synchronous for its callers.
        var response = client.GetAsync(url).GetAwaiter().GetResult();

        // The status text is recorded for every response, including failures, so callers can
        // report why Get returned null.
        ReasonPhrase = $"HTTP {((int)response.StatusCode)}: {response.ReasonPhrase}";
        if (response.IsSuccessStatusCode)
        {
            // Reads as UTF-8 but lets a byte order mark in the body override that.
            using var reader = new StreamReader(response.Content.ReadAsStreamAsync().GetAwaiter().GetResult(), System.Text.Encoding.UTF8, true);
            return reader.ReadToEnd();
        }

        return null;
    }

    private string? GetLocal(string path)
    {
        // A missing file gives null rather than an exception, matching how a failed online request
        // is handled.
        if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
            return null;
        return System.IO.File.ReadAllText(path);
    }
    #endregion
}
