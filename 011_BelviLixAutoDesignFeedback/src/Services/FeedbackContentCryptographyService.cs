/*
 * Turns feedback content into encrypted text: objects are serialized to JSON, and the string goes
 * to an asymmetric crypter keyed with the configured secret.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Feedback.Interfaces;
using BelviLix.AutoDesign.Common.Utils;

namespace BelviLix.AutoDesign.Feedback.Services
{
    public class FeedbackContentCryptographyService : IFeedbackContentCryptographyService
    {
        private readonly object _encryptionLock = new object();
        public FeedbackContentCryptographyService(
            IAsymmetricCryptographyService crypter,
            IFeedbackConfigurationService config) { Crypter = crypter;
            Config = config;
        }

        // ----------------------------------------------------------------------

        private IAsymmetricCryptographyService Crypter { get; }

        private IFeedbackConfigurationService Config { get; }

        /// <summary>
        /// Read from configuration on every call, so a changed secret is used from the next Encrypt
        /// onward.
        /// </summary>
        private string CrypterKey => Config.CrypterSecret;

        // ----------------------------------------------------------------------

        public string Encrypt(object obj) => Encrypt(SerializationUtils.SerializeToJSON(obj));

        public string Encrypt(string str)
        {
            // Initialize changes the shared crypter's key, so Initialize and Encrypt run under one
            // lock. Concurrent callers on this instance therefore cannot interleave one call's
            // Initialize with another call's Encrypt.
            lock (_encryptionLock)
            {
                Crypter.Initialize(CrypterKey);
                return Crypter.Encrypt(str);
            }
        }

    }
}
