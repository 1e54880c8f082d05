// Stand-in for BelviLix.AutoDesign.Feedback.Client (not served): posts the feedback metadata and content as JSON to the endpoint, signed with HMAC or with a bearer token from the token endpoint.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using BelviLix.AutoDesign.Feedback.Client.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelviLix.AutoDesign.Feedback.Client.Models
{
    public class FeedbackClientServices
    {
        public class MetaData
        {
            public string Id { get; set; }
            public string LinkId { get; set; }
            public string Type { get; set; }
            public string DesignAppType { get; set; }
            public string DesignAppVersion { get; set; }
            public string DesignDomain { get; set; }
            public string MadApiVersion { get; set; }
            public string MadServiceAppVersion { get; set; }
            public string BuildConfigurationType { get; set; }
            public string Environment { get; set; }
            public string FeedbackVersion { get; set; }
            public string SessionId { get; set; }
            public string BelviLixUserIdHash { get; set; }
            public string TargetRegion { get; set; }
            public string EncryptionKeyId { get; set; }
            public string ContentHash { get; set; }
            public DateTime Timestamp { get; set; }
            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }
            public int DurationMilliseconds { get; set; }
        }
    }

    public class SendResult
    {
        public bool IsSuccess { get; set; }
        public Exception ErrorException { get; set; }
    }
}

namespace BelviLix.AutoDesign.Feedback.Client.Interfaces
{
    public interface IFeedbackClient
    {
        Task<SendResult> SendFeedback(string endpoint, FeedbackClientServices.MetaData meta, string content);
    }
}

namespace BelviLix.AutoDesign.Feedback.Client.Services
{
    using BelviLix.AutoDesign.Feedback.Client.Interfaces;

    public abstract class FeedbackClientBase : IFeedbackClient
    {
        public async Task<SendResult> SendFeedback(string endpoint, FeedbackClientServices.MetaData meta, string content)
        {
            try
            {
                if (string.IsNullOrEmpty(endpoint)) throw new ArgumentNullException(nameof(endpoint));
                var body = JsonConvert.SerializeObject(new { MetaData = meta, Content = content });
                using (var client = new HttpClient())
                using (var request = new HttpRequestMessage(HttpMethod.Post, endpoint) { Content = new StringContent(body, Encoding.UTF8, "application/json") })
                {
                    request.Headers.Authorization = await GetAuthorization(client, body);
                    var response = await client.SendAsync(request);
                    return new SendResult
                    {
                        IsSuccess = response.IsSuccessStatusCode,
                        ErrorException = response.IsSuccessStatusCode ? null : new HttpRequestException($"Feedback endpoint answered {(int)response.StatusCode}."),
                    };
                }
            }
            catch (Exception ex)
            {
                return new SendResult { IsSuccess = false, ErrorException = ex };
            }
        }

        protected abstract Task<AuthenticationHeaderValue> GetAuthorization(HttpClient client, string body);
    }

    /// <summary>
    /// Signs the body with the shared key: "HMAC id:timestamp:signature".
    /// </summary>
    public class FeedbackClientWithHmacScheme : FeedbackClientBase
    {
        public FeedbackClientWithHmacScheme(string id, string key)
        {
            Id = id;
            Key = key;
        }

        private string Id { get; }
        private string Key { get; }

        protected override Task<AuthenticationHeaderValue> GetAuthorization(HttpClient client, string body)
        {
            var timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Key ?? string.Empty)))
            {
                var signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(timestamp + body)));
                return Task.FromResult(new AuthenticationHeaderValue("HMAC", $"{Id}:{timestamp}:{signature}"));
            }
        }
    }

    /// <summary>
    /// Gets an access token with the client credentials from the token endpoint.
    /// </summary>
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

        protected override async Task<AuthenticationHeaderValue> GetAuthorization(HttpClient client, string body)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "client_credentials",
                ["client_id"] = ClientId ?? string.Empty,
                ["client_secret"] = ClientSecret ?? string.Empty,
                ["scope"] = Scope ?? string.Empty,
            });
            var response = await client.PostAsync(TokenEndpoint, form);
            response.EnsureSuccessStatusCode();
            var token = JObject.Parse(await response.Content.ReadAsStringAsync())["access_token"]?.ToString();
            return new AuthenticationHeaderValue("Bearer", token);
        }
    }
}
