/*
 * The test creates a fresh key pair, gives Common the feedback secrets and loads the online
 * configuration from the file CommonHost registered. It builds feedback from a minimal parameter
 * and sends it while an HTTP listener on the configured port takes the request. It checks the HMAC
 * header, the metadata and that the encrypted content decrypts with the private key.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Models.Auth;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Cryptography;
using BelviLix.AutoDesign.Feedback.Interfaces.Factories;
using BelviLix.AutoDesign.Feedback.Services;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Parameter;
using BelviLix.AutoDesign.Models.Enums;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Common.Tests
{
    [Collection("Common")]
    public class FeedbackTests
    {
        [Fact]
        public async Task Feedback_is_built_from_a_parameter_and_posted_to_the_configured_endpoint()
        {
            // The host hands Common its secrets: the feedback public key and the HMAC client.
            var (publicKey, privateKey) = AsymmetricCryptographyService.CreateKeys();
            var secrets = DIContainer.Instance.Resolve<ISecretService>();
            // The AppIds select which secret is which: the public key, the HMAC client id and the
            // HMAC key.
            secrets.AddSecret(new ClientSecret { AppId = "MLFEEDBACKASYMPUB", AppKey = "<FEEDBACK_CRYPTER_SECRET_KEY>", Secret = publicKey });
            secrets.AddSecret(new ClientSecret { AppId = "MLFEEDBACKHMACID", AppKey = "<FEEDBACK_HMAC_ID_SECRET_KEY>", Secret = "unit-test" });
            secrets.AddSecret(new ClientSecret { AppId = "MLFEEDBACKHMACKEY", AppKey = "<FEEDBACK_HMAC_KEY_SECRET_KEY>", Secret = "hmac-key" });
            // The configuration service takes the online settings once it exists.
            Assert.NotNull(DIContainer.Instance.Resolve<IAppServices>().Configuration);
            // Loads the settings from config.json, whose feedback address uses
            // CommonHost.FeedbackPort.
            DIContainer.Instance.Resolve<IOnlineConfigurationService>().UpdateConfiguration();

            var parameter = new MADParameter
            {
                Options = new Options { CountryCode = "FI", DesignDomain = DesignDomain.RadiatorHeating },
                MetaData = new ParameterMetaData { StartTime = DateTime.UtcNow },
            };
            var feedback = DIContainer.Instance.Resolve<IFeedbackFactory>().Create(parameter);

            using (var listener = new HttpListener())
            {
                // Listens on the port that CommonHost wrote into config.json, so the service's
                // post arrives here.
                listener.Prefixes.Add($"http://127.0.0.1:{CommonHost.FeedbackPort}/");
                listener.Start();
                var received = Task.Run(() =>
                {
                    // GetContext blocks until one request comes in; the task handles only that
                    // request.
                    var context = listener.GetContext();
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream)) body = reader.ReadToEnd();
                    var auth = context.Request.Headers["Authorization"];
                    // Answering 200 lets TrySendFeedbackAsync return true.
                    context.Response.StatusCode = 200;
                    context.Response.Close();
                    return (auth, body);
                });

                var sent = await DIContainer.Instance.Resolve<IFeedbackService>().TrySendFeedbackAsync(feedback);

                Assert.True(sent);
                // Fails instead of waiting forever if no request arrives within 10 seconds.
                Assert.Same(received, await Task.WhenAny(received, Task.Delay(10000)));
                var (authorization, json) = await received;
                // The header begins with the HMAC client id "unit-test" from the secrets above.
                Assert.StartsWith("HMAC unit-test:", authorization);
                var posted = JObject.Parse(json);
                Assert.Equal("MADParameter", (string)posted["MetaData"]["Type"]);
                Assert.Equal(parameter.Id, (string)posted["MetaData"]["LinkId"]);
                Assert.Equal("FI", (string)posted["MetaData"]["TargetRegion"]);
                // The private key is base64 of UTF-8 text, so it is decoded to a string before
                // decrypting the posted Content.
                var content = new AsymmetricCryptographyService(null, System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(privateKey))).Decrypt((string)posted["Content"]);
                Assert.Contains(parameter.Id, content);
            }
        }
    }
}
