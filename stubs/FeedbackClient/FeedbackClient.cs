// Stand-in for BelviLix.AutoDesign.Feedback.Client (not served): posts feedback (metadata and content) as JSON to the endpoint it is given, signed with HMAC or sent with a client-credentials bearer token.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using BelviLix.AutoDesign.Feedback.Client.Interfaces;
using BelviLix.AutoDesign.Feedback.Client.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelviLix.AutoDesign.Feedback.Client.Interfaces
{
    public interface IFeedbackClient
    {
        Task<SendResult> SendFeedback(string endpoint, FeedbackClientServices.MetaData meta, string content);
    }
}

namespace BelviLix.AutoDesign.Feedback.Client.Models
{
    public class SendResult
    {
        public bool IsSuccess { get; set; }
        public Exception ErrorException { get; set; }
    }

    public static class FeedbackClientServices
    {
        public class MetaData
        {
            public string Id { get; set; }
            public string LinkId { get; set; }
            public string Type { get; set; }
            public string Environment { get; set; }
            public string FeedbackVersion { get; set; }
            public string BuildConfigurationType { get; set; }
            public string DesignAppType { get; set; }
            public string DesignAppVersion { get; set; }
            public string DesignDomain { get; set; }
            public string MadApiVersion { get; set; }
            public string MadServiceAppVersion { get; set; }
            public string BelviLixUserIdHash { get; set; }
            public string SessionId { get; set; }
            public string TargetRegion { get; set; }
            public DateTime Timestamp { get; set; }
            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }
            public int DurationMilliseconds { get; set; }
            public string EncryptionKeyId { get; set; }
            public string ContentHash { get; set; }
        }
    }
}

namespace BelviLix.AutoDesign.Feedback.Client.Services
{
    public abstract class FeedbackClientBase : IFeedbackClient
    {
        public async Task<SendResult> SendFeedback(string endpoint, FeedbackClientServices.MetaData meta, string content)
        {
            try
            {
                if (string.IsNullOrEmpty(endpoint)) throw new ArgumentNullException(nameof(endpoint));
                var body = JsonConvert.SerializeObject(new { MetaData = meta, Content = content });
                using (var client = new HttpClient())
                using (var request = new HttpRequestMessage(HttpMethod.Post, endpoint))
                {
                    request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                    request.Headers.Authorization = await AuthorizeAsync(client, body).ConfigureAwait(false);
                    var response = await client.SendAsync(request).ConfigureAwait(false);
                    return response.IsSuccessStatusCode
                        ? new SendResult { IsSuccess = true }
                        : new SendResult { ErrorException = new HttpRequestException($"HTTP {(int)response.StatusCode}: {response.ReasonPhrase}") };
                }
            }
            catch (Exception ex)
            {
                return new SendResult { ErrorException = ex };
            }
        }

        protected abstract Task<AuthenticationHeaderValue> AuthorizeAsync(HttpClient client, string body);
    }

    /// <summary>Signs the body with HMAC-SHA256: "HMAC id:base64(signature)".</summary>
    public class FeedbackClientWithHmacScheme : FeedbackClientBase
    {
        public FeedbackClientWithHmacScheme(string id, string key)
        {
            Id = id;
            Key = key;
        }

        private string Id { get; }
        private string Key { get; }

        protected override Task<AuthenticationHeaderValue> AuthorizeAsync(HttpClient client, string body)
        {
            if (string.IsNullOrEmpty(Id) || string.IsNullOrEmpty(Key)) throw new InvalidOperationException("No HMAC id or key.");
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Key)))
            {
                var signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(body)));
                return Task.FromResult(new AuthenticationHeaderValue("HMAC", $"{Id}:{signature}"));
            }
        }
    }

    /// <summary>Gets a client-credentials token from the token endpoint and sends it as a bearer token.</summary>
    public class FeedbackClientWithBearerScheme : FeedbackClientBase
    {
        public FeedbackClientWithBearerScheme(string tokenEndpoint, string clientId, string clientSecret, string scope)
        {
            TokenEndpoint = tokenEndpoint;
            ClientId = clientId;
            ClientSecret = clientSecret;
            Scope = scope;
        }

        private string TokenEndpoint { get; }
        private string ClientId { get; }
        private string ClientSecret { get; }
        private string Scope { get; }

        protected override async Task<AuthenticationHeaderValue> AuthorizeAsync(HttpClient client, string body)
        {
            if (string.IsNullOrEmpty(TokenEndpoint)) throw new InvalidOperationException("No token endpoint.");
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "client_credentials",
                ["client_id"] = ClientId ?? string.Empty,
                ["client_secret"] = ClientSecret ?? string.Empty,
                ["scope"] = Scope ?? string.Empty,
            });
            var response = await client.PostAsync(TokenEndpoint, form).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            var token = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false))["access_token"]?.ToString();
            if (string.IsNullOrEmpty(token)) throw new InvalidOperationException("The token endpoint gave no access token.");
            return new AuthenticationHeaderValue("Bearer", token);
        }
    }
}
