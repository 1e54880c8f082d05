using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Interfaces.Services.Logging;
using BelviLix.AutoDesign.Common.Models.Auth;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Auth;
using BelviLix.AutoDesign.Common.Services.Logging;
using System;
using System.Text;

namespace BelviLix.AutoDesign.Common.Factories
{
    /// <summary>
    /// Builds log writers. LogFile must be set before the parameterless Create is used.
    /// </summary>
    internal static class LogFileWriterFactory
    {
        public static string LogFile { get; set; }


        private static IDIContainer Container => DIContainer.Instance;
        private static SecretService Secrets => _Secrets.Value;
        /// <summary>
        /// Resolved on first use and then cached, so the container must be configured by then.
        /// </summary>
        private static Lazy<SecretService> _Secrets = new(() => DIContainer.Instance.Resolve<SecretService>());

        private static string SecretId { get; } = "SALOGSEC";
        private static string SecretKey { get; } = "LOG_SECRET_KEY_PLACEHOLDER";

        /// <summary>
        /// Default implementation of <see cref="ILogFileWriter"/>.
        /// </summary>
        /// <param name="encrypt">Whether to encrypt logs or not. Note, using encryption also creates 
        /// different log file formatting layout, plus each log entry being individually encrypted.</param>
        public static ILogFileWriter Create(bool encrypt)
        {
            return Create(encrypt, LogFile);
        }

        /// <summary>
        /// Default implementation of <see cref="ILogFileWriter"/>.
        /// </summary>
        /// <param name="encrypt">Whether to encrypt logs or not. Note, using encryption also creates 
        /// different log file formatting layout, plus each log entry being individually encrypted.</param>
        public static ILogFileWriter Create(bool encrypt, string filepath)
        {
            // The plain writer is always created, and encryption wraps it without replacing it.
            ILogFileWriter writer = new LogFileWriter(filepath)
            {
                CanCreateMissingDirectories = true
            };

            if (encrypt)
            {
                // The crypto service is resolved on every Create call with encrypt set.
                var cryptography = DIContainer.Instance.Resolve<IAsymmetricCryptographyService>();

                // EncryptionKey may be null when no secret is found, and that null is passed on as
                // is.
                cryptography.Initialize(EncryptionKey, null);

                // The decorator encrypts each entry before the inner writer stores it.
                writer = new EncryptedLogFileWriter(writer, cryptography!);
            }

            return writer;
        }

        /// <summary>
        /// Returns null if no valid <see cref="ClientSecret"/> found.
        /// </summary>
        private static string? EncryptionKey
        {
            get
            {
                // A missing secret or an empty value yields null instead of an exception.
                var secret = Secrets.GetSecret(SecretId, SecretKey);

                if (string.IsNullOrEmpty(secret?.Secret))
                {
                    return null;
                }

                // The stored secret is base64 of UTF-8 text; invalid base64 throws
                // FormatException.
                var decodedVal = Encoding.UTF8.GetString(Convert.FromBase64String(secret.Secret));

                return decodedVal;
            }
        }
    }
}
