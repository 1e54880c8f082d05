// Stand-in for BelviLix.Telemetry.Client (not served): posts telemetry events as JSON to the address its settings name.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace BelviLix.Telemetry.Client
{
    public interface ITelemetryClient
    {
        Task<HttpStatusCode> SendEvents(TelemetryEvent[] events);
    }

    public class TelemetryEvent
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public Dictionary<string, object> Data { get; set; }
        public string IpAddress { get; set; }
    }

    /// <summary>
    /// Where events go. Each environment reads its address from the app setting
    /// "BelviLix.Telemetry.&lt;Name&gt;"; an environment without one cannot send.
    /// </summary>
    public class TelemetrySettings
    {
        public TelemetrySettings(string name, string eventsUrl)
        {
            Name = name;
            EventsUrl = eventsUrl;
        }

        public string Name { get; }
        public string EventsUrl { get; }

        public static TelemetrySettings Local => FromAppSettings(nameof(Local));
        public static TelemetrySettings Development => FromAppSettings(nameof(Development));
        public static TelemetrySettings Qa => FromAppSettings(nameof(Qa));
        public static TelemetrySettings Production => FromAppSettings(nameof(Production));
        public static TelemetrySettings AzureChina => FromAppSettings(nameof(AzureChina));

        private static TelemetrySettings FromAppSettings(string name) =>
            new TelemetrySettings(name, ConfigurationManager.AppSettings["BelviLix.Telemetry." + name]);
    }

    public class TelemetryClient : ITelemetryClient
    {
        public TelemetryClient(string clientId, string clientSecret, TelemetrySettings settings, int bufferSize, int timeoutSeconds)
        {
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
            BufferSize = bufferSize;
            Client = new HttpClient { Timeout = TimeSpan.FromSeconds(timeoutSeconds > 0 ? timeoutSeconds : 100) };
            var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{clientId}:{clientSecret}"));
            Client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", credentials);
        }

        private TelemetrySettings Settings { get; }
        private int BufferSize { get; }
        private HttpClient Client { get; }

        public async Task<HttpStatusCode> SendEvents(TelemetryEvent[] events)
        {
            if (string.IsNullOrEmpty(Settings.EventsUrl))
                throw new InvalidOperationException($"No telemetry address is set for '{Settings.Name}'.");

            HttpStatusCode status = HttpStatusCode.NoContent;
            // Events go in batches of at most BufferSize; the last status is returned.
            int batch = BufferSize > 0 ? BufferSize : events.Length;
            for (int i = 0; i < events.Length; i += batch)
            {
                var part = new ArraySegment<TelemetryEvent>(events, i, Math.Min(batch, events.Length - i));
                var content = new StringContent(JsonConvert.SerializeObject(part), Encoding.UTF8, "application/json");
                var response = await Client.PostAsync(Settings.EventsUrl, content).ConfigureAwait(false);
                status = response.StatusCode;
            }
            return status;
        }
    }
}
