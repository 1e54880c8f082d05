/*
 * Issues and checks authorization tokens. GetToken validates a client authentication token,
 * collects its app's claims, builds a token with a 30-day expiry, signs its JSON, adds the
 * signature, re-serializes and encrypts the result. IsAuthorized reverses this: it decrypts,
 * checks the signature against the token's Value, re-checks the embedded authentication and looks
 * for an exact claim. Failures become MADException with an error code chosen by the stage that
 * failed; TryGetToken and IsAuthorized report them to the error handler and return false, while
 * GetToken and GetAppIdAndKey throw.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Extensions.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Models.Auth;
using BelviLix.AutoDesign.Common.Utils;
using System;
using System.Linq;
using System.Text;

namespace BelviLix.AutoDesign.Common.Services.Auth
{
    internal class AuthorizationService : AuthServiceBase, IAuthorizationService
    {
        /// <summary>
        /// Id and key pairs used to look up the signing and token-encryption secrets; SecretService
        /// returns a secret only when both the key and its app id match.
        /// </summary>
        private static string authorizationSigningSecretId = "SAAUTHCLAIMS";
        private static string authorizationSigningSecretKey = "2D99098B-C2F8-4338-910F-F6345B82DCCA";
        private static string authorizationTokenSecretId = "SAAUTHCLAIMSTOKEN";
        private static string authorizationTokenSecretKey = "24631D41-FAA3-4FE6-9076-193C31E40873";
        /// <summary>
        /// Null when no matching secret is registered; with SigningService, Sign then throws
        /// ArgumentNullException.
        /// </summary>
        protected override string SigningSecret => Secrets.GetSecret(authorizationSigningSecretId, authorizationSigningSecretKey)?.Secret;
        /// <summary>
        /// The stored secret is Base64 text decoded to UTF-8; a missing secret makes
        /// Convert.FromBase64String throw ArgumentNullException, and invalid Base64 throws
        /// FormatException.
        /// </summary>
        protected override string CrypterSecret => Encoding.UTF8.GetString(Convert.FromBase64String(Secrets.GetSecret(authorizationTokenSecretId, authorizationTokenSecretKey)?.Secret));

        internal AuthorizationService(IAppServices services, ISecretService secrets, ISigningService signing, INonceService nonces, IBruteForceProtectionService brutes, IAsymmetricCryptographyService asymmetric, IAuthenticationService authentication, IClaimsService claims)
            : base(services, secrets, signing, nonces, brutes, asymmetric)
        {
            Authentication = authentication;
            Claims = claims;
        }

        private IRuntimeService Runtime => Services.Runtime;
        private IAuthenticationService Authentication { get; set; }
        private IClaimsService Claims { get; set; }

        // NOTE: THIS MUST NEVER RETURN OR THROW INTERNAL EXCEPTIONS.
        public bool TryGetToken(string client, out string token)
        {
            try
            {
                token = GetToken(client);
                return true;
            }
            catch (Exception ex)
            {
                // MADExceptions keep their own code; anything else is wrapped as
                // AUTHENTICATION_FAILED_INTERNAL before it goes to the error handler.
                var error = ex as MADException ?? this.Services.ExceptionFactory.Create(ErrorLevel.Error, Common.Enums.Internal.ErrorCode.AUTHENTICATION_FAILED_INTERNAL, ex);
                this.Services.ErrorHandler.HandleException(error);
                token = null;
                return false;
            }
        }

        public string GetToken(string client)
        {
            (string appId, string appKey) = (null, null);
            // Input stage: a null client, a failed authentication check, or an empty app id or key
            // all surface as AUTHORIZATION_FAILED_BAD_REQUEST unless already a MADException.
            try
            {
                if (client == null)
                    throw new ArgumentNullException(nameof(client));

                if (!Authentication.IsValid(client))
                    throw new ArgumentException("Authentication token is invalid (see log for more information).");

                (appId, appKey) = Authentication.GetAppIdAndKey(client);

                if (string.IsNullOrEmpty(appId))
                    throw new ArgumentException("Unable to get client app id from token.");

                if (string.IsNullOrEmpty(appKey))
                    throw new ArgumentException("Unable to get client app key from token.");
            }
            catch (Exception ex)
            {
                throw ex as MADException ?? this.Services.ExceptionFactory.Create(ErrorLevel.Error, Common.Enums.Internal.ErrorCode.AUTHORIZATION_FAILED_BAD_REQUEST, ex);
            }

            DateTime now;
            AuthorizationToken token = null;
            try
            {
                // Create the token
                now = DateTime.UtcNow;
                // Timestamp and Expires use DateTime.ToString(), so their format follows the
                // current culture; ClaimsService.GetClaims throws for an app id with no registered
                // claims, which surfaces as AUTHORIZATION_FAILED_INVALID.
                token = new AuthorizationToken()
                {
                    Authentication = client,
                    Timestamp = now.ToString(),
                    Expires = (now + expiration).ToString(),
                    Claims = Claims.GetClaims(appId).ToList(),
                };
            }
            catch (Exception ex)
            {
                throw ex as MADException ?? this.Services.ExceptionFactory.Create(ErrorLevel.Error, Common.Enums.Internal.ErrorCode.AUTHORIZATION_FAILED_INVALID, ex);
            }

            try
            {
                // Sign the serialized token
                string sjson = SerializationUtils.SerializeToJSON(token);
                // The signature covers the JSON written while Signature was still unset; the
                // second serialization then carries it inside the encrypted payload.
                token.Signature = Sign(sjson);

                // Re-serialize with signature
                sjson = SerializationUtils.SerializeToJSON(token);

                // The string overload of Encrypt is chosen here, so the already-serialized JSON is
                // encrypted directly and not serialized again.
                return Encrypt(sjson);
            }
            catch (Exception ex)
            {
                throw ex as MADException ?? this.Services.ExceptionFactory.Create(ErrorLevel.Error, Common.Enums.Internal.ErrorCode.AUTHORIZATION_FAILED_INTERNAL, ex);
            }
        }

        public bool IsAuthorized(string token, string claim)
        {
            AuthorizationToken authorizationToken;
            try
            {
                // Decryption and shape checks form the bad-request stage; any failure here,
                // including a failed decrypt, is reported as AUTHORIZATION_FAILED_BAD_REQUEST and
                // gives false.
                if (string.IsNullOrEmpty(token))
                    throw new ArgumentNullException(nameof(token));

                if (string.IsNullOrEmpty(claim))
                    throw new ArgumentNullException(nameof(claim));

                authorizationToken = ExtractToken(token);

                if (authorizationToken == null)
                    throw new NullReferenceException("Failed to read the given token.");

                if (string.IsNullOrEmpty(authorizationToken.Signature))
                    throw new NullReferenceException("Token is missing signature.");

                if (string.IsNullOrEmpty(authorizationToken.Authentication))
                    throw new ArgumentException("Token is missing authentication information.");
            }
            catch (Exception ex)
            {
                var error = ex as MADException ?? this.Services.ExceptionFactory.Create(ErrorLevel.Error, Common.Enums.Internal.ErrorCode.AUTHORIZATION_FAILED_BAD_REQUEST, ex);
                this.Services.ErrorHandler.HandleException(error);
                return false;
            }

            // Integrity stage: failures of the signature, embedded authentication or claim checks
            // are reported as AUTHORIZATION_FAILED_INVALID.
            try
            {
                // Verify signature
                if (!IsSignatureValid(authorizationToken.Value, authorizationToken.Signature))
                    throw new InvalidOperationException("Token has been altered and is therefore invalid.");

                if (!Authentication.IsValid(authorizationToken.Authentication))
                    throw new ArgumentException("Authentication token is invalid (see log for more information).");

                // List Contains compares whole strings, so the claim must match a stored claim
                // name exactly, including case.
                if (!authorizationToken.Claims.Contains(claim))
                    throw new ArgumentException($"Token doesn't contain the requested claim ({claim}).");
            }
            catch (Exception ex)
            {
                var error = ex as MADException ?? this.Services.ExceptionFactory.Create(ErrorLevel.Error, Common.Enums.Internal.ErrorCode.AUTHORIZATION_FAILED_INVALID, ex);
                this.Services.ErrorHandler.HandleException(error);
                return false;
            }

            return true;
        }

        public (string appId, string appKey) GetAppIdAndKey(string token)
        {
            // No try block here, so decryption or lookup exceptions reach the caller unwrapped.
            AuthorizationToken authorizationToken = ExtractToken(token);
            return Authentication.GetAppIdAndKey(authorizationToken.Authentication);
        }

        private AuthorizationToken ExtractToken(string token)
        {
            if (token == null)
                throw new ArgumentNullException(nameof(token));

            // Decrypt<T> rejects null again, then decrypts with CrypterSecret and deserializes the
            // JSON into AuthorizationToken.
            return Decrypt<AuthorizationToken>(token);
        }
    }
}
