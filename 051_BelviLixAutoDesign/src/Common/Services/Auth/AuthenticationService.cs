/*
 * Issues and checks encrypted, signed session tokens for client apps. Authenticate validates a
 * request, consumes its nonce, waits out any brute-force delay, checks the request's signature
 * against the app's stored secret, and returns a token whose JSON carries its own signature and is
 * then encrypted. IsValid reverses this: it decrypts the token, requires every field, and rejects
 * it if it has expired, was issued under a different runtime session, or was altered. Signing,
 * encryption and secret lookup come from the base class and the injected services. Failures become
 * MADException instances, which the Try and Is methods hand to the error handler instead of
 * throwing.
 */
using System;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Extensions.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Models.Auth;
using BelviLix.AutoDesign.Common.Utils;

#pragma warning disable CS1591
namespace BelviLix.AutoDesign.Common.Services.Auth
{
    internal class AuthenticationService : AuthServiceBase, IAuthenticationService
    {
        /// <summary>
        /// Identifier and key passed to Secrets.GetSecret to load the secret that SigningSecret
        /// returns.
        /// </summary>
        private static string authenticationSigningSecretId = "SAAUTHID";
        private static string authenticationSigningSecretKey = "DD932042-911D-4B5B-AF5E-D565F0EB7E52";

        /// <summary>
        /// Identifier and key that load the Base64-encoded secret read by CrypterSecret.
        /// </summary>
        private static string authenticationTokenSecretId = "SAAUTHIDTOKEN";
        private static string authenticationTokenSecretKey = "A98D63AD-DD3E-4234-98B1-88E03D4697B8";

        /// <summary>
        /// A hard upper bound on token age, checked in IsValid separately from the token's own
        /// Expires value. A token stamped on the 1st is refused from the 31st onward, even if its
        /// Expires is later.
        /// </summary>
        private static TimeSpan authenticationExpiration = TimeSpan.FromDays(30);

        internal AuthenticationService(
            IAppServices services,
            ISecretService secrets,
            ISigningService signing,
            INonceService nonces,
            IBruteForceProtectionService brutes,
            IAsymmetricCryptographyService asymmetric)
            : base(services, secrets, signing, nonces, brutes, asymmetric)
        {
        }

        /// <summary>
        /// Null when no secret is found for the pair, because the lookup result is dereferenced
        /// with ?.
        /// </summary>
        protected override string SigningSecret => Secrets.GetSecret(authenticationSigningSecretId, authenticationSigningSecretKey)?.Secret;

        /// <summary>
        /// The stored secret is Base64, and its decoded bytes are read as UTF-8 text. A missing
        /// secret yields null, and Convert.FromBase64String throws ArgumentNullException on null,
        /// so this property throws rather than returning null.
        /// </summary>
        protected override string CrypterSecret => Encoding.UTF8.GetString(Convert.FromBase64String(Secrets.GetSecret(authenticationTokenSecretId, authenticationTokenSecretKey)?.Secret));

        private IRuntimeService Runtime => Services.Runtime;

        public bool TryAuthenticate(AuthenticationRequest request, out string token)
        {
            // Any failure ends here, whether it is a MADException or not. It is reported to the
            // error handler and turned into false with a null token. Non-MAD exceptions are first
            // wrapped as an internal-failure warning.
            try { token = Authenticate(request); return true; }
            catch (Exception e)
            {
                var exception = e as MADException ?? Services.ExceptionFactory.Create(Enums.ErrorLevel.Warning, Enums.Internal.ErrorCode.AUTHENTICATION_FAILED_INTERNAL, e);
                this.Services.ErrorHandler.HandleException(exception);
                token = default; return false;
            }
        }

        public string Authenticate(AuthenticationRequest request)
        {
            ValidateAuthenticationRequest(request);
            // The nonce is used before the delay and the signature check, so it is spent even when
            // the request later fails.
            Nonces.UseNonce(request.Nonce);

            // A positive delay for this AppId blocks the calling thread for that span before the
            // signature is checked. A zero delay skips the wait.
            if (Brutes.GetDelay(request.AppId).Ticks > 0)
            {
                Task.Delay(Brutes.GetDelay(request.AppId)).GetAwaiter().GetResult();
            }

            AuthenticateSignature(request);
            return CreateAuthenticationToken(request);
        }

        private void AuthenticateSignature(AuthenticationRequest request)
        {
            AuthenticateSignature(request.AppId, request.AppKey, request.Content, request.Signature);
        }

        /// <summary>
        /// Requires the signature to equal Signing.Sign(content, secret) for the secret stored
        /// under this appId and appKey. It throws rather than returning a result: empty inputs, an
        /// unknown client or a mismatch all end as a MADException, and non-MAD exceptions are
        /// wrapped as AUTHENTICATION_FAILED_INVALID.
        /// </summary>
        public void AuthenticateSignature(string appId, string appKey, string content, string signature)
        {
            try
            {
                if (string.IsNullOrEmpty(appId))
                    throw new ArgumentNullException(nameof(appId));
                if (string.IsNullOrEmpty(appKey))
                    throw new ArgumentNullException(nameof(appKey));
                if (string.IsNullOrEmpty(content))
                    throw new ArgumentNullException(nameof(content));
                if (string.IsNullOrEmpty(signature))
                    throw new ArgumentNullException(nameof(signature));

                var secret = Secrets.GetSecret(appId, appKey);
                // The returned record must echo the same AppId and AppKey and hold a non-empty
                // secret. Otherwise the client is treated as unknown.
                if (secret == null || appId != secret.AppId || appKey != secret.AppKey || string.IsNullOrEmpty(secret.Secret))
                {
                    throw new AuthenticationException("Unknown client.");
                }

                string expectedSignature = Signing.Sign(content, secret.Secret);
                // The comparison is exact and case-sensitive. An empty result from Sign is also
                // rejected.
                if (string.IsNullOrEmpty(expectedSignature) || signature != expectedSignature)
                {
                    throw new AuthenticationException("Signature is invalid.");
                }
            }
            catch (MADException) { throw; }
            catch (Exception e) { throw Services.ExceptionFactory.Create(Enums.ErrorLevel.Warning, Enums.Internal.ErrorCode.AUTHENTICATION_FAILED_INVALID, e); }
        }

        public (string AppId, string AppKey) GetAppIdAndKey(string token)
        {
            // Only decrypts the token. None of IsValid's presence, expiry, session or signature
            // checks run here.
            var authenticationToken = ExtractToken(token);
            return (authenticationToken.AppId, authenticationToken.AppKey);
        }

        public bool IsValid(string token)
        {
            // Never throws. Any failure, including a token that decrypts to null, is reported and
            // gives false.
            try
            {
                if (string.IsNullOrEmpty(token))
                    throw new ArgumentNullException(nameof(token));

                var authenticationToken = ExtractToken(token);
                if (authenticationToken == null)
                    throw new ArgumentException("The given token is invalid.", nameof(token));

                return IsValid(authenticationToken);
            }
            catch (Exception e)
            {
                var exception = e as MADException ?? Services.ExceptionFactory.Create(Enums.ErrorLevel.Error, Enums.Internal.ErrorCode.AUTHENTICATION_FAILED_BAD_REQUEST, e);
                this.Services.ErrorHandler.HandleException(exception);
                return false;
            }
        }

        /// <summary>
        /// Runs in two phases with different error codes. Missing fields report
        /// AUTHENTICATION_FAILED_BAD_REQUEST, while failed date, session or signature checks report
        /// AUTHENTICATION_FAILED_INVALID. Both phases return false after handling the error.
        /// </summary>
        private bool IsValid(AuthenticationToken token)
        {
            try
            {
                if (token == null)
                    throw new ArgumentNullException(nameof(token));
                if (string.IsNullOrEmpty(token.AppId))
                    throw new ArgumentNullException("token.AppId", "Property is null or empty.");
                if (string.IsNullOrEmpty(token.AppKey))
                    throw new ArgumentNullException("token.AppKey", "Property is null or empty.");
                if (string.IsNullOrEmpty(token.ApiVersion))
                    throw new ArgumentNullException("token.ApiVersion", "Property is null or empty.");
                if (string.IsNullOrEmpty(token.Signature))
                    throw new ArgumentNullException("token.Signature", "Property is null or empty.");
                if (string.IsNullOrEmpty(token.ApiSessionId))
                    throw new ArgumentNullException("token.ApiSessionId", "Property is null or empty.");
                if (string.IsNullOrEmpty(token.Timestamp))
                    throw new ArgumentNullException("token.Timestamp", "Property is null or empty.");
                if (string.IsNullOrEmpty(token.Expires))
                    throw new ArgumentNullException("token.Timestamp", "Property is null or empty.");
                if (string.IsNullOrEmpty(token.ServiceAppSessionId))
                    throw new ArgumentNullException("token.ServiceAppSessionId", "Property is null or empty.");
            }
            catch (Exception e)
            {
                var exception = e as MADException ?? Services.ExceptionFactory.Create(Enums.ErrorLevel.Error, Enums.Internal.ErrorCode.AUTHENTICATION_FAILED_BAD_REQUEST, e);
                this.Services.ErrorHandler.HandleException(exception);
                return false;
            }
            try
            {
                // Timestamp and Expires were written with DateTime.ToString() in
                // CreateAuthenticationToken and are parsed back here with DateTime.TryParse, so
                // both depend on the current culture's date format.
                if (!DateTime.TryParse(token.Timestamp, out var timestamp) && timestamp > DateTime.UtcNow)
                    throw new ArgumentException("Token's created timestamp (" + token.Timestamp + ") is invalid.", "token.Timestamp");

                if (!DateTime.TryParse(token.Expires, out var expires) && timestamp > DateTime.UtcNow)
                    throw new ArgumentException("Token's expiration timestamp (" + token.Expires + ") is invalid.", "token.Expires");

                // Two expiry limits apply: the token's own Expires, and its creation time plus
                // authenticationExpiration. Passing either one rejects the token.
                if (expires < DateTime.UtcNow)
                    throw new ArgumentException($"Token has expired (timestamp='{timestamp}').", "token.Timestamp");

                if (timestamp + authenticationExpiration < DateTime.UtcNow)
                    throw new ArgumentException($"Token has expired (timestamp='{timestamp}').", "token.Timestamp");

                // Tokens are tied to the runtime session that issued them. Once
                // Runtime.SessionGuid differs, every earlier token fails here.
                if (Services.Runtime.SessionGuid.ToString("D") != token.ServiceAppSessionId)
                    throw new ArgumentException("ServiceApp's session doesn't match.", "token.ServiceAppSessionId");

                if (!IsSignatureValid(token.Value, token.Signature))
                    throw new InvalidOperationException("Token has been altered and is therefore invalid.");
            }
            catch (Exception e)
            {
                var exception = e as MADException ?? Services.ExceptionFactory.Create(Enums.ErrorLevel.Error, Enums.Internal.ErrorCode.AUTHENTICATION_FAILED_INVALID, e);
                this.Services.ErrorHandler.HandleException(exception);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rejects a malformed request before any nonce, delay or secret work is done. Any non-MAD
        /// failure is rethrown as an AUTHENTICATION_FAILED_BAD_REQUEST warning.
        /// </summary>
        private void ValidateAuthenticationRequest(AuthenticationRequest request)
        {
            try
            {
                if (request == null)
                    throw new ArgumentNullException(nameof(request));
                if (string.IsNullOrEmpty(request.AppId))
                    throw new ArgumentException($"Required value is missing.", "request.AppId");
                if (string.IsNullOrEmpty(request.AppKey))
                    throw new ArgumentException($"Required value is missing.", "request.AppKey");
                // AppKey must parse as a Guid in any format Guid.TryParse accepts, such as five
                // hyphen-separated hex groups of 8-4-4-4-12 digits.
                if (!Guid.TryParse(request.AppKey, out Guid appKey))
                    throw new ArgumentException($"Provided value is invalid.", "request.AppKey");
                // An ApiVersion equal to its type's default value counts as missing.
                if (request.ApiVersion == default)
                    throw new ArgumentException($"Provided value is invalid.", "request.ApiVersion");
                if (string.IsNullOrEmpty(request.Nonce))
                    throw new ArgumentException($"Required value is missing.", "request.Nonce");
                _ = request.Timestamp;
                if (string.IsNullOrEmpty(request.Signature))
                    throw new ArgumentException($"Required value is missing.", "request.Signature");
                if (string.IsNullOrEmpty(request.Signature))
                    throw new ArgumentException($"Required value is missing.", "request.Signature");
                if (string.IsNullOrEmpty(request.Content))
                    throw new ArgumentException($"Required value is missing.", "request.Content");
                if (string.IsNullOrEmpty(request.ApiSessionId))
                    throw new ArgumentException($"Required value is missing.", "request.ApiSessionId");
            }
            catch (MADException) { throw; }
            catch (Exception e) { throw Services.ExceptionFactory.Create(Enums.ErrorLevel.Warning, Enums.Internal.ErrorCode.AUTHENTICATION_FAILED_BAD_REQUEST, e); }
        }

        private string CreateAuthenticationToken(AuthenticationRequest request)
        {
            try
            {
                // One timestamp feeds both Timestamp and Expires, so they always differ by exactly
                // the expiration span.
                var timestamp = DateTime.UtcNow;
                var token = new AuthenticationToken()
                {
                    AppId = request.AppId,
                    AppKey = request.AppKey,
                    ApiVersion = request.ApiVersion.ToString(),
                    ApiSessionId = request.ApiSessionId,
                    ServiceAppSessionId = Runtime.SessionGuid.ToString("D"),
                    Timestamp = timestamp.ToString(),
                    Expires = (timestamp + expiration).ToString(),
                };

                // Signs the token's JSON while Signature is still unset, then serializes again
                // with the signature filled in, so the signed text never contains the signature
                // itself. The final JSON is encrypted and returned as the token string.
                var unsignedJson = SerializationUtils.SerializeToJSON(token);
                token.Signature = Sign(unsignedJson);
                var signedJson = SerializationUtils.SerializeToJSON(token);
                return Encrypt(signedJson);
            }
            catch (MADException) { throw; }
            catch (Exception e) { throw Services.ExceptionFactory.Create(Enums.ErrorLevel.Warning, Enums.Internal.ErrorCode.AUTHENTICATION_FAILED_INTERNAL, e); }
        }

        private AuthenticationToken ExtractToken(string token)
        {
            // Only a null token is rejected here. An empty string goes on to Decrypt.
            if (token == null)
                throw new ArgumentNullException(nameof(token));

            return Decrypt<AuthenticationToken>(token);
        }

    }
}
#pragma warning restore CS1591
