/*
 * Sends feedback to the configured endpoint with encrypted content and flattened metadata.
 * SendFeedbackAsync opens a transmission record and may save a plain JSON copy to disk. It then
 * checks the global and per-type enable flags, validates the input, encrypts and hashes the
 * content, maps the metadata to the client model and tries the Bearer client, falling back to the
 * HMAC client. The Send methods report failure by throwing a MADException; the TrySend methods
 * pass the error to the error handler and return false. Both clients are created lazily on first
 * use and then reused.
 */
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Extensions.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Factories;
using BelviLix.AutoDesign.Feedback.Client.Interfaces;
using BelviLix.AutoDesign.Feedback.Client.Models;
using BelviLix.AutoDesign.Feedback.Enums;
using BelviLix.AutoDesign.Feedback.Enums.Internal;
using BelviLix.AutoDesign.Feedback.Extensions.Internal;
using BelviLix.AutoDesign.Feedback.Interfaces;
using BelviLix.AutoDesign.Feedback.Interfaces.Factories;
using BelviLix.AutoDesign.Feedback.Models;
using System;
using System.IO;
using System.Threading.Tasks;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Utils;

namespace BelviLix.AutoDesign.Feedback.Services
{
    public class FeedbackService : IFeedbackService
    {
        private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.ffff";
        /// <summary>
        /// These locks are readonly and assigned in the constructor, so the client getters below
        /// always have an object to lock on.
        /// </summary>
        private readonly object _BearerClientLock;
        /// <summary>
        /// Created on first use by BearerClient and reused for every later send; _HMACClient
        /// follows the same pattern.
        /// </summary>
        private IFeedbackClient _BearerClient;
        private readonly object _HMACClientLock;
        private IFeedbackClient _HMACClient;

        public FeedbackService(
            IAppServices services,
            IFeedbackContentCryptographyService crypter,
            IHashCalculationService hashing,
            ITransmissionMonitorService transmissions,
            IFeedbackClientFactory clientFactory)
        {
            Services = services;
            Crypter = crypter;
            Hashing = hashing;
            Transmissions = transmissions;
            ClientFactory = clientFactory;
            _BearerClientLock = new object();
            _HMACClientLock = new object();
        }

        private IAppServices Services { get; }

        private IFeedbackConfigurationService Config => Services.Configuration.Feedback;       
        
        private IRuntimeService Runtime => Services.Runtime;

        private IFeedbackContentCryptographyService Crypter { get; }

        private IHashCalculationService Hashing { get; }

        private ITransmissionMonitorService Transmissions { get; }

        private IFeedbackClientFactory ClientFactory { get; }

        private IFeedbackClient BearerClient {
            get { 
                // The lock makes concurrent first calls create only one client. If the factory
                // returns null, the next access asks again, and a null client makes that send
                // attempt fail with ArgumentNullException, which is turned into a false result.
                lock(_BearerClientLock){
                    if(_BearerClient == null) {
                        _BearerClient = ClientFactory.CreateFeedbackClient(FeedbackClientScheme.Bearer);
                    }
                    return _BearerClient;
                }
            }
        }

        private IFeedbackClient HMACClient {
            get {
                lock (_HMACClientLock) {
                    if (_HMACClient == null) {
                        _HMACClient = ClientFactory.CreateFeedbackClient(FeedbackClientScheme.HMAC);
                    }
                    return _HMACClient;
                }
            }
        }

        /// <summary>
        /// Version of the assembly that defines the client MetaData type, sent to the server as
        /// FeedbackVersion.
        /// </summary>
        private Version FeedbackClientVersion => typeof(FeedbackClientServices.MetaData).Assembly.GetName().Version;

        // ----------------------------------------------------------------------

        public bool TrySendFeedback(Models.Feedback feedback) => TrySendFeedbackAsync(feedback).GetAwaiter().GetResult();
        
        /// <summary>
        /// Also returns true when feedback is disabled, because SendFeedbackAsync then returns
        /// without error. It returns false only after an exception has been given to the error
        /// handler.
        /// </summary>
        public async Task<bool> TrySendFeedbackAsync(Models.Feedback feedback)
        {
            try
            {
                await SendFeedbackAsync(feedback);
                return true;
            }
            catch(Exception err)
            {
                // Non-MAD exceptions are wrapped as FEEDBACK_SEND_FAILED, with the original passed
                // to the factory, before being handled.
                var error = err as MADException ?? Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.FEEDBACK_SEND_FAILED, err);
                Services.ErrorHandler.HandleException(error);
                return false;
            }
        }

        /// <summary>
        /// Blocks the caller until the async send completes; GetResult rethrows the original
        /// exception rather than an AggregateException.
        /// </summary>
        public void SendFeedback(Models.Feedback feedback) => SendFeedbackAsync(feedback).GetAwaiter().GetResult();
        

        public async Task SendFeedbackAsync(Models.Feedback feedback)
        {
            // Started before any check so that the finally block ends it on every path, including
            // the early returns for disabled feedback.
            var transmission = Transmissions.Start();
            try
            {
                // Saving runs before the enable and null checks, so a local copy is written even
                // when sending is disabled. A save error is rethrown, so it aborts the whole send.
                if (Services.Registry.ReadFeedbackSavingEnabled())
                {
                    TrySaveFeedback(feedback);
                }
                
                // Null-safe, so a null feedback or null metadata still logs the attempt as
                // 'unknown'. For example, a MADResult type logs as 'madresult'.
                Services.Logger.LogMessage(MessageCode.FEEDBACK_ATTEMPT_SENDING, $"Attempting to send '{feedback?.MetaData?.Type.ToString()?.ToLower() ?? "unknown"}' feedback...");
                if (!Config.IsFeedbackEnabled) {
                    Services.Logger.LogMessage(MessageCode.FEEDBACK_DISABLED);
                    return;
                }
                if (feedback == null) {
                    throw new ArgumentNullException(nameof(feedback));
                }
                if (feedback.MetaData == null)
                {
                    throw new ArgumentNullException("feedback.MetaData");
                }
                // Each content type has its own enable flag. None and values outside the enum
                // throw argument exceptions, and the catch below turns those into
                // FEEDBACK_SEND_FAILED.
                switch (feedback.MetaData.Type)
                {
                    case FeedbackContentType.None:
                        throw new ArgumentException("Feedback type is not defined.");
                    case FeedbackContentType.MADParameter:
                        if (!Config.IsParameterFeedbackEnabled) {
                            Services.Logger.LogMessage(MessageCode.PARAMETER_FEEDBACK_DISABLED);
                            return;
                        }
                        break;
                    case FeedbackContentType.MADResult:
                        if (!Config.IsResultFeedbackEnabled) {
                            Services.Logger.LogMessage(MessageCode.RESULT_FEEDBACK_DISABLED);
                            return;
                        }
                        break;
                    case FeedbackContentType.MADUserActions:
                        if (!Config.IsActionsFeedbackEnabled) {
                            Services.Logger.LogMessage(MessageCode.ACTIONS_FEEDBACK_DISABLED);
                            return;
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                if (feedback.Content == null) {
                    throw new ArgumentNullException("feedback.Content");
                }
                // The content is serialized and encrypted here. The key hash and the SHA-256 hash
                // of the ciphertext are then written onto the caller's metadata. This must happen
                // before GetMeta, which copies them into the client model.
                var encryptedContent = Crypter.Encrypt(feedback.Content);
                feedback.MetaData.EncryptionKeyHash = Config.CrypterSecretHash;
                feedback.MetaData.EncryptedContentHash = Hashing.CalculateSHA256Hash(encryptedContent);
                var meta = GetMeta(feedback);
                // False only when both the Bearer attempt and the HMAC attempt failed; each
                // failure has already gone to the error handler.
                var sent = await TrySendFeedbackAsync(meta, encryptedContent);
                if (sent)
                {
                    Services.Logger.LogMessage(MessageCode.FEEDBACK_SEND_SUCCESSFUL, $"{feedback.MetaData.Type.ToString("G")} feedback with ID {feedback.MetaData.Id} was successfully sent.");
                }
                else
                {
                    throw Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.FEEDBACK_SEND_FAILED);
                }
            }
            catch(MADException)
            {
                // MADExceptions, including the one thrown above for a failed send, pass through
                // unchanged; anything else is wrapped in the next catch.
                throw;
            }
            catch(Exception err)
            {
                throw err as MADException ?? Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.FEEDBACK_SEND_FAILED, err);
            }
            finally
            {
                Transmissions.End(transmission);
            }
        }

        /// <summary>
        /// Returns true on success. Failures are not swallowed but rethrown, wrapped as
        /// UNSPECIFIED_ERROR unless they are already MADExceptions.
        /// </summary>
        private bool TrySaveFeedback(Models.Feedback feedback)
        {
            try
            {
                SaveFeedback(feedback);
                return true;
            }
            catch(Exception err)
            {
                throw err as MADException ?? Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.UNSPECIFIED_ERROR, err);
            }
        }

        /// <summary>
        /// Writes plain, unencrypted JSON of the content and the metadata as two files that share
        /// one local-time stamp, such as feedback_MADResult_&lt;stamp&gt;.json and
        /// meta_MADResult_&lt;stamp&gt;.json, under the user's local application data folder.
        /// </summary>
        private void SaveFeedback(Models.Feedback feedback)
        {
            string feedbackContent = SerializationUtils.SerializeToJSON(feedback.Content);
            string feedbackMeta = SerializationUtils.SerializeToJSON(feedback.MetaData);

            string fileTimeStamp = DateTime.Now.ToString("yyyy-dd-M--HH-mm-ss");
            string filePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\BelviLix Group\\BelviLix.AutoDesign\\";

            string contentFilePath = $"{filePath}feedback_{feedback.MetaData.Type.ToString("G")}_{fileTimeStamp}.json";
            string metaFilePath = $"{filePath}meta_{feedback.MetaData.Type.ToString("G")}_{fileTimeStamp}.json";

            // Creates the whole folder chain if it is missing and does nothing if it already
            // exists.
            Directory.CreateDirectory(filePath);
            File.WriteAllText(contentFilePath, feedbackContent);
            File.WriteAllText(metaFilePath, feedbackMeta);
        }

        /// <summary>
        /// Flattens the metadata into the client model. Versions become strings, Environment comes
        /// from configuration, EncryptedContentHash becomes ContentHash and EncryptionKeyHash
        /// becomes EncryptionKeyId. The int cast truncates Duration toward zero, so 1500.7 ms
        /// becomes 1500.
        /// </summary>
        private FeedbackClientServices.MetaData GetMeta(Models.Feedback feedback)
        {
            return new FeedbackClientServices.MetaData()
            {
                BuildConfigurationType = feedback.MetaData.BuildConfigurationType,
                DesignAppType = feedback.MetaData.DesignAppType,
                DesignAppVersion = feedback.MetaData.DesignAppVersion.ToString(),
                DesignDomain = feedback.MetaData.DesignDomain,
                EncryptionKeyId = feedback.MetaData.EncryptionKeyHash,
                Environment = Config.Environment,
                FeedbackVersion = FeedbackClientVersion.ToString(),
                Id = feedback.MetaData.Id,
                LinkId = feedback.MetaData.LinkId,
                MadApiVersion = feedback.MetaData.MADApiVersion?.ToString(),
                MadServiceAppVersion = feedback.MetaData.MADServiceAppVersion.ToString(),
                BelviLixUserIdHash = feedback.MetaData.BelviLixUserIdHash,
                SessionId = feedback.MetaData.SessionId,
                TargetRegion = feedback.MetaData.TargetRegion,
                Timestamp = feedback.MetaData.Timestamp,
                StartTime = feedback.MetaData.StartTime,
                EndTime = feedback.MetaData.EndTime,
                DurationMilliseconds = (int)feedback.MetaData.Duration.TotalMilliseconds,
                Type = feedback.MetaData.Type.ToString(),
                ContentHash = feedback.MetaData.EncryptedContentHash,
            };
        }

        private async Task<bool> TrySendFeedbackAsync(FeedbackClientServices.MetaData meta, string content)
        {
            // The endpoint is read from configuration at call time.
            return await TrySendFeedbackAsync(Config.Endpoint, meta, content);
        }

        private async Task<bool> TrySendFeedbackAsync(string endpoint, FeedbackClientServices.MetaData meta, string content)
        {
            // The || short-circuits, so the HMAC client is created and tried only when the Bearer
            // attempt returned false.
            return await TrySendFeedbackWithClientAsync(BearerClient, endpoint, meta, content) || await TrySendFeedbackWithClientAsync(HMACClient, endpoint, meta, content);
        }

        private async Task<bool> TrySendFeedbackWithClientAsync(IFeedbackClient client, string endpoint, FeedbackClientServices.MetaData meta, string content)
        {
            try
            {
                await SendFeedbackWithClientAsync(client, endpoint, meta, content);
                return true;
            }
            catch (Exception err)
            {
                // Both flags are cleared before handing the error over, telling the handler not to
                // show or report this single attempt; the caller only sees false.
                MADException error = err as MADException ?? Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.FEEDBACK_SEND_FAILED, err);
                error.ShouldShowException = false;
                error.ShouldReportException = false;
                Services.ErrorHandler.HandleException(error);
                return false;
            }
        }

        private async Task SendFeedbackWithClientAsync(IFeedbackClient client, string endpoint, FeedbackClientServices.MetaData meta, string content)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            // A non-success response becomes an exception that carries the response's
            // ErrorException. Transport exceptions and refused sends therefore reach the same
            // catch in TrySendFeedbackWithClientAsync.
            SendResult response = await client.SendFeedbackAsync(endpoint, meta, content);
            if (!response.IsSuccess)
            {
                MADException error = Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.FEEDBACK_SEND_FAILED, response.ErrorException);
                error.ShouldShowException = false;
                error.ShouldReportException = false;
                throw error;
            }
        }

    }
}
