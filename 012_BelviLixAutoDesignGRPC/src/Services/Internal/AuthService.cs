/*
 * Checks gRPC handshakes and later method calls from design apps. A handshake is first matched
 * field by field against its own payload. It then goes to the authentication service for a token
 * and to the authorization service for an access token, whose SHA-256 hash is cached under the app
 * public key. A later method call must carry a signature, a token whose hash and app data match
 * that cached entry, and a claim for the called method. Failures leave the public methods as
 * factory exceptions with a handshake or request error code, and each Try method turns them into a
 * false result after passing them to the error handler.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.GRPC.Enums.Internal;
using BelviLix.AutoDesign.GRPC.Extensions.Internal;
using BelviLix.AutoDesign.GRPC.Interfaces.Services.Internal;
using BelviLix.AutoDesign.GRPC.Models;
using BelviLix.AutoDesign.GRPC.Models.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace BelviLix.AutoDesign.GRPC.Services.Internal
{
    /// <summary>
    /// All calls on an instance share one cache, so a method call only passes on the instance that
    /// handled the matching handshake.
    /// </summary>
    internal class AuthService : IAuthService
    {
        public AuthService(
            [NotNull] IAppServices services,
            [NotNull] IAuthenticationService authentication,
            [NotNull] IAuthorizationService authorization,
            [NotNull] IHashCalculationService hashing)
        {
            Services = services;
            Authentication = authentication;
            Authorization = authorization;
            Hashing = hashing;
        }

        /// <summary>
        /// Holds one entry per app public key. A new handshake with the same key replaces the
        /// entry, so the token from the earlier handshake no longer matches the stored hash.
        /// </summary>
        private Dictionary<string, AuthenticationData> Authentications { get; } = new Dictionary<string, AuthenticationData>();

        [NotNull]
        private IAppServices Services { get; }

        [AllowNull]
        private string SessionGuid => Services?.Runtime?.SessionGuid.ToString("D");

        [NotNull]
        private IAuthenticationService Authentication { get; }

        [NotNull]
        private IAuthorizationService Authorization { get; }

        [NotNull]
        private IHashCalculationService Hashing { get; }

        public bool TryAuthenticate(
            [NotNull] MADGRPCHandshakeArgs handshake,
            out string token)
        {
            try
            {
                token = Authenticate(handshake);
                return true;
            }
            catch (Exception exception)
            {
                // A MADException is reported as it is, and any other exception is wrapped with the
                // handshake-rejected code before it goes to the error handler. The caller then
                // gets false and a null token.
                var madException = exception as MADException ?? Services.ExceptionFactory.Create(
                    ErrorLevel.Error,
                    ErrorCode.GRPC_HANDSHAKE_REJECTED,
                    exception);

                Services.ErrorHandler.HandleException(madException);
                token = null;
                return false;
            }
        }

        [return: NotNull]
        public string Authenticate([NotNull] MADGRPCHandshakeArgs handshake)
        {
            // Every validation failure in this block, including the argument exceptions, is
            // rethrown as request-invalid with the original as inner exception. This keeps bad
            // input apart from the rejected code used once the services are called.
            try
            {
                if (handshake is null)
                    throw new ArgumentNullException(nameof(handshake));

                if (handshake.Payload is null)
                    throw new ArgumentNullException("handshake.Payload");

                if (handshake.Payload is null)
                    throw new ArgumentNullException("handshake.Payload");

                if (handshake.Payload.MADAPI is null)
                    throw new ArgumentNullException("handshake.Payload.MADAPI");

                if (handshake.Payload.DesignApp is null)
                    throw new ArgumentNullException("handshake.Payload.DesignApp");

                // The outer handshake fields must equal the copies in the payload. For example, a
                // handshake with key K whose payload public key is L stops here, before any token
                // is made.
                if (handshake.App != handshake.Payload.DesignApp.AppId)
                    throw new ArgumentException("App id mismatch in data.");

                if (handshake.Key != handshake.Payload.DesignApp.PublicKey)
                    throw new ArgumentException("App key mismatch in data.");

                if (handshake.Title != handshake.Payload.DesignApp.Title)
                    throw new ArgumentException("App title mismatch in data.");

                if (handshake.Culture.Name != handshake.Payload.DesignApp.Culture)
                    throw new ArgumentException("App title mismatch in data.");

                if (handshake.Version != handshake.Payload.MADAPI.Version)
                    throw new ArgumentException("App title mismatch in data.");
            }
            catch (Exception exception)
            {
                throw Services.ExceptionFactory.Create(
                    ErrorLevel.Error,
                    ErrorCode.GRPC_HANDSHAKE_REQUEST_INVALID,
                    exception);
            }

            try
            {
                // The app id and key are taken from the payload, which the checks above tie to the
                // outer values. Timestamp, nonce, signed content and signature come from the outer
                // handshake.
                var authenticationRequest = new BelviLix.AutoDesign.Common.Models.Auth.AuthenticationRequest()
                {
                    AppId = handshake.Payload.DesignApp.AppId,
                    AppKey = handshake.Payload.DesignApp.PublicKey,
                    ApiSessionId = handshake.Payload.MADAPI.SessionId,
                    ApiVersion = handshake.Payload.MADAPI.Version,
                    Timestamp = handshake.Timestamp,
                    Nonce = handshake.Nonce,
                    Content = handshake.SignedContent,
                    Signature = handshake.Signature
                };

                var authToken = Authentication.Authenticate(authenticationRequest);

                // A null token throws here. The catch below then wraps this failed-code exception
                // again as handshake-rejected.
                if (authToken == null)
                    throw Services.ExceptionFactory.Create(ErrorLevel.Error,
                        ErrorCode.GRPC_HANDSHAKE_FAILED,
                        customDeveloperMessage: "Failed to create authentication token.");

                var accessToken = Authorization.GetToken(authToken);

                if (accessToken == null)
                    throw Services.ExceptionFactory.Create(ErrorLevel.Error,
                        ErrorCode.GRPC_HANDSHAKE_FAILED,
                        customDeveloperMessage: "Failed to create authorization token.");

                // The cache key is the outer key, which was checked above to equal the payload
                // public key. Only a hash of the access token is kept, together with the time of
                // this handshake.
                Authentications[handshake.Key] = new AuthenticationData()
                {
                    AppId = authenticationRequest.AppId,
                    AppKey = authenticationRequest.AppKey,
                    ApiVersion = authenticationRequest.ApiVersion,
                    ApiSessionId = authenticationRequest.ApiSessionId,
                    Timestamp = DateTime.UtcNow,
                    TokenHash = Hashing.CalculateSHA256Hash(accessToken)
                };

                // The plain token goes only to the caller, who must send it with later requests,
                // where it is hashed again and compared.
                return accessToken;
            }
            catch (Exception exception)
            {
                throw Services.ExceptionFactory.Create(
                    ErrorLevel.Error,
                    ErrorCode.GRPC_HANDSHAKE_REJECTED,
                    exception);
            }
        }

        public bool TryIsAuthorized(
            [NotNull] MADGRPCHandshakeArgs handshake,
            out bool isAuthorized)
        {
            try
            {
                // Returning true means the check ran, and isAuthorized carries its outcome. A
                // false return means the check itself failed, which is different from being
                // denied.
                isAuthorized = IsAuthorized(handshake);
                return true;
            }
            catch (Exception exception)
            {
                var madException = exception as MADException ?? Services.ExceptionFactory.Create(
                    ErrorLevel.Error,
                    ErrorCode.GRPC_HANDSHAKE_REJECTED,
                    exception);

                Services.ErrorHandler.HandleException(madException);
                isAuthorized = false;
                return false;
            }
        }

        [return: NotNull]
        public bool IsAuthorized([NotNull] MADGRPCHandshakeArgs handshake)
        {
            try
            {
                if (handshake is null)
                    throw new ArgumentNullException(nameof(handshake));

                // An empty token is refused the same way as a null one.
                if (string.IsNullOrEmpty(handshake.Token))
                    throw new ArgumentNullException("handshake.Token");
            }
            catch (Exception exception)
            {
                // Bad input on this path uses the handshake-failed code, unlike the method path,
                // which uses request-invalid.
                throw Services.ExceptionFactory.Create(
                    ErrorLevel.Error,
                    ErrorCode.GRPC_HANDSHAKE_FAILED,
                    exception);
            }

            try
            {
                // This check reads only the token's claim for the handshake method and never
                // consults the cached handshake data.
                return Authorization.IsAuthorized(handshake.Token, MADMethod.Handshake.ToClaimType().ToString());
            }
            catch (Exception exception)
            {
                throw Services.ExceptionFactory.Create(ErrorLevel.Error,
                    ErrorCode.GRPC_HANDSHAKE_REJECTED,
                    exception);
            }
        }

        public bool TryIsAuthorized(
            [NotNull] MADGRPCMethodInvokeArgs methodInvoke,
            out bool isAuthorized)
        {
            try
            {
                isAuthorized = IsAuthorized(methodInvoke);
                return true;
            }
            catch (Exception exception)
            {
                var madException = exception as MADException ?? Services.ExceptionFactory.Create(
                    ErrorLevel.Error,
                    ErrorCode.GRPC_REQUEST_REJECTED,
                    exception);

                Services.ErrorHandler.HandleException(madException);
                isAuthorized = false;
                return false;
            }
        }

        [return: NotNull]
        public bool IsAuthorized([NotNull] MADGRPCMethodInvokeArgs methodInvoke)
        {
            MADMethod madMethod;

            try
            {
                if (methodInvoke is null)
                    throw new ArgumentNullException(nameof(methodInvoke));

                if (string.IsNullOrEmpty(methodInvoke.Method))
                    throw new ArgumentNullException("methodInvoke.Method");

                // Enum.TryParse is case-sensitive here, so a name that differs only in case is
                // reported as unknown. The parsed value is copied to madMethod so the second try
                // block can use it.
                if (!Enum.TryParse(methodInvoke.Method, out MADMethod method))
                    throw new ArgumentException($"Unknown method {methodInvoke.Method} invoked.", "methodInvoke.Method");

                madMethod = method;

                // A timestamp left at default(DateTime) counts as missing.
                if (methodInvoke.Timestamp == default)
                    throw new ArgumentNullException("methodInvoke.Timestamp");

                if (string.IsNullOrEmpty(methodInvoke.Nonce))
                    throw new ArgumentNullException("methodInvoke.Nonce");

                if (string.IsNullOrEmpty(methodInvoke.Signature))
                    throw new ArgumentNullException("methodInvoke.Signature");

                if (string.IsNullOrEmpty(methodInvoke.Token))
                    throw new ArgumentNullException("methodInvoke.Token");
            }
            catch (Exception exception)
            {
                throw Services.ExceptionFactory.Create(
                    ErrorLevel.Error,
                    ErrorCode.GRPC_REQUEST_INVALID,
                    exception);
            }

            try
            {
                // The app id and key used here come straight from the request and are not checked
                // above. Any exception thrown by the signature check becomes request-rejected.
                Authentication.AuthenticateSignature(
                    methodInvoke.AppId,
                    methodInvoke.AppKey,
                    methodInvoke.SignedContent,
                    methodInvoke.Signature);

                var tokenHash = Hashing.CalculateSHA256Hash(methodInvoke.Token);
                // The lookup uses the request's app key. A key with no earlier handshake on this
                // instance ends the call here.
                var cachedAuthentication = GetCachedAuthenticationData(methodInvoke.AppKey);

                // The token must hash to the value stored at handshake time. App id, app key and
                // API version must also match what the handshake recorded, otherwise the call is
                // refused as handshake-not-done.
                if (cachedAuthentication.TokenHash != tokenHash ||
                    cachedAuthentication.AppId != methodInvoke.AppId ||
                    cachedAuthentication.AppKey != methodInvoke.AppKey ||
                    cachedAuthentication.ApiVersion != methodInvoke.ApiVersion ||
                    (cachedAuthentication.Timestamp >= methodInvoke.Timestamp &&
                    cachedAuthentication.Timestamp.AddSeconds(10) < methodInvoke.Timestamp))
                {
                    throw Services.ExceptionFactory.Create(
                        ErrorLevel.Error,
                        ErrorCode.GRPC_HANDSHAKE_NOT_DONE);
                }

                // Besides the cache, the token itself must name the same app id and key as the
                // request. An empty value or a mismatch is thrown and then wrapped as
                // request-rejected.
                var tokenAppIdKey = Authorization.GetAppIdAndKey(methodInvoke.Token);

                if (string.IsNullOrEmpty(tokenAppIdKey.appId))
                    throw new ArgumentException("App identifier could not be determined from the token.");

                if (string.IsNullOrEmpty(tokenAppIdKey.appKey))
                    throw new ArgumentException("App public key could not be determined from the token.");

                if (methodInvoke.AppId != tokenAppIdKey.appId)
                    throw new ArgumentException("App identifier doesn't match to the token.");

                if (methodInvoke.AppKey != tokenAppIdKey.appKey)
                    throw new ArgumentException("App identifier doesn't match to the token.");

                // The final answer depends on whether the token holds the claim for the parsed
                // method. A false result here is returned to the caller, not thrown.
                return Authorization.IsAuthorized(methodInvoke.Token, madMethod.ToClaimType().ToString());
            }
            catch (Exception exception)
            {
                throw Services.ExceptionFactory.Create(ErrorLevel.Error,
                    ErrorCode.GRPC_REQUEST_REJECTED,
                    exception);
            }
        }

        [return: NotNull]
        private AuthenticationData GetCachedAuthenticationData([NotNull] string key)
        {
            try
            {
                // An empty key is refused here instead of being passed to the dictionary lookup.
                if (string.IsNullOrEmpty(key))
                    throw new ArgumentNullException(nameof(key));

                // Both a missing entry and an entry stored as null mean no usable handshake for
                // this key.
                if (!Authentications.TryGetValue(key, out var cache) || cache is null)
                    throw Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.GRPC_HANDSHAKE_NOT_DONE);

                return cache;
            }
            catch (Exception exception)
            {
                // Both failures are wrapped again as request-rejected, and IsAuthorized wraps the
                // result once more. As a result, the not-done code ends up two inner exceptions
                // deep.
                throw Services.ExceptionFactory.Create(
                    ErrorLevel.Error,
                    ErrorCode.GRPC_REQUEST_REJECTED,
                    exception);
            }
        }
    }
}
