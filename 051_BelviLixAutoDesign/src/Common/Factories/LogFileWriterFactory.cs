/*
 * Creates log file writers, either plain or wrapped for encryption. An encrypting writer gets an
 * asymmetric cryptography service initialised with a public key only. That key is read from a
 * stored secret, base64-decoded and then UTF-8 decoded into PEM text. The secret service is
 * resolved lazily on first need, and Create(bool) writes to the static LogFile path.
 */
using System;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Interfaces.Services.Logging;
using BelviLix.AutoDesign.Common.Models.Auth;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Auth;
using BelviLix.AutoDesign.Common.Services.Logging;

namespace BelviLix.AutoDesign.Common.Factories
{
    internal static class LogFileWriterFactory
    {
        #region Properties

        /// <summary>
        /// Forces the Lazy on first read, so the container must be ready by the first encrypted
        /// Create.
        /// </summary>
        static SecretService Secrets => _Secrets.Value;

        static string EncryptionKey
        {
            get
            {
                // Looked up on every read of EncryptionKey; nothing is cached.
                ClientSecret secret = Secrets.GetSecret(SecretId, SecretKey);

                // A null or empty secret yields a null key. A non-base64 secret makes
                // Convert.FromBase64String throw FormatException.
                return string.IsNullOrEmpty(secret?.Secret) ? null :
                    System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(secret.Secret));
            }
        }


        /// <summary>
        /// Static path shared by all Create(bool) calls; set it before creating writers.
        /// </summary>
        public static string LogFile { get; set; }

        #endregion


        #region Private Methods

        /// <summary>
        /// Lazy&lt;T&gt; with default thread safety means only one thread runs the resolve and all
        /// readers share its result.
        /// </summary>
        static Lazy<SecretService> _Secrets = new Lazy<SecretService>(() => DIContainer.Instance.Resolve<SecretService>());

        static Interfaces.Services.IDIContainer Container => DIContainer.Instance;


        /// <summary>
        /// SecretId and SecretKey together identify the stored secret passed to GetSecret.
        /// </summary>
        static string SecretId { get; } = "APILOGSEC";

        static string SecretKey { get; } = "<LOG_SECRET_KEY>";

        #endregion


        #region Public API

        public static ILogFileWriter Create(bool encrypt)
        {
            return Create(encrypt, LogFile);
        }

        public static ILogFileWriter Create(bool encrypt, string filepath)
        {
            ILogFileWriter writer = new LogFileWriter(filepath)
            {
                CanCreateMissingDirectories = true
            };

            if (encrypt)
            {
                IAsymmetricCryptographyService crypto =
                    DIContainer.Instance.Resolve<IAsymmetricCryptographyService>();
                // Only the public key is given, so this writer can encrypt entries but cannot
                // decrypt them.
                crypto.Initialize(
                    publicKeyPem: EncryptionKey,
                    privateKeyPem: null /* Write only! */);

                // The plain writer becomes the inner writer of the encrypting decorator; callers
                // only see the wrapper.
                writer = new EncryptedLogFileWriter(writer, crypto);
            }

            return writer;
        }

        #endregion
    }
}
