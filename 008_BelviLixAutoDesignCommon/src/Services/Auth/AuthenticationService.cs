using System;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Extensions.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Models.Auth;
using BelviLix.AutoDesign.Common.Utils;
using MADErrorCode = BelviLix.AutoDesign.Common.Enums.Internal.ErrorCode;

namespace BelviLix.AutoDesign.Common.Services.Auth;

/// <summary>
/// Authentication service. Can verify session metadata (authentication request) and session signature (timestamp + session ID + version + secret).
/// </summary>
public class AuthenticationService : AuthServiceBase, IAuthenticationService
{
    #region Private fields
    private static string authenticationSigningSecretId = "SAAUTHID";
    private static string authenticationSigningSecretKey = "<authentication-signing-secret-key>";
    private static string authenticationTokenSecretId = "SAAUTHIDTOKEN";
    private static string authenticationTokenSecretKey = "<authentication-token-secret-key>";
    #endregion

    #region Constructors
    internal AuthenticationService(IAppServices services, ISecretService secrets, ISigningService signing, INonceService nonces, IBruteForceProtectionService brutes, IAsymmetricCryptographyService asymmetric) : base(services, secrets, signing, nonces, brutes, asymmetric)
    {}
    #endregion

    #region Private properties
    private IRuntimeService Runtime => Services.Runtime;
    #endregion

    #region Protected methods
    /// <summary>
    /// String representation of the secret to use. Can be e.g. hardcoded or a secret downloaded from a vault. This is known only by the BelviLix platform.
    /// </summary>
    protected override string? SigningSecret
    {
        get
        {
            // The signing secret is looked up on every access, so a change in the secret store
            // affects the next token signed or checked.
            return Secrets.GetSecret(authenticationSigningSecretId, authenticationSigningSecretKey)?.Secret;
        }
    }

    /// <summary>
    /// String representation of the secret to use. This is hardcoded - known by both authentication and validation services.
    /// </summary>
    protected override string? CrypterSecret
    {
        get
        {
            // The stored token secret is held as Base64 and is decoded to UTF-8 text before it is
            // used for encryption.
            return Encoding.UTF8.GetString(Convert.FromBase64String(Secrets.GetSecret(authenticationTokenSecretId, authenticationTokenSecretKey)?.Secret));
        }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Validate authentication request metadata and return an authentication token.
    /// </summary>
    /// <returns>True if request was successfully validated, false if not.</returns>
    public bool TryAuthenticate(AuthenticationRequest request, out string? token)
    {
        try
        {
            // Any failure, including a rejected signature, becomes a false return with a null
            // token; the cause goes only to the error handler.
            token = Authenticate(request);
            return true;
        }
        catch (Exception ex)
        {
            // Existing MADExceptions keep their own error code; any other exception is wrapped as
            // an internal authentication failure at warning level.
            var mex = ex as MADException ?? Services.ExceptionFactory.Create(ErrorLevel.Warning, MADErrorCode.AUTHENTICATION_FAILED_INTERNAL, ex);
            Services.ErrorHandler.HandleException(mex);
        }
        token = null;
        return false;
    }

    /// <summary>
    /// Validate authentication request metadata and return an authentication token.
    /// </summary>
    public string Authenticate(AuthenticationRequest request)
    {
        // The shape of the request is checked before the nonce is spent, so a malformed request
        // does not use up a nonce.
        ValidateAuthenticationRequest(request);

        // The nonce is spent before the signature is checked, so a replayed request is rejected
        // even if its signature is valid.
        Nonces.UseNonce(request.Nonce);

        // The delay is keyed on the claimed app ID and grows with each recent attempt. It applies
        // before the signature check, so failed attempts are slowed as well.
        TimeSpan delay = Brutes.GetDelay(request.AppId);
        if (delay.Ticks > 0)
            Task.Delay(delay).GetAwaiter().GetResult();

        // The token is only issued after the signature check passes; that check throws on failure.
        AuthenticateSignature(request);

        return CreateAuthenticationToken(request);
    }

    private void AuthenticateSignature(AuthenticationRequest request)
    {
        AuthenticateSignature(request.AppId, request.AppKey, request.Content, request.Signature);
    }

    /// <summary>
    /// Try and authenticate given signature.
    /// </summary>
    /// <exception cref="MADException">Thrown if authentication fails.</exception>
    public void AuthenticateSignature(string appId, string appKey, string content, string signature)
    {
        try
        {
            // Empty strings are rejected the same as nulls; both become a MADException through the
            // catch below.
            if (string.IsNullOrEmpty(appId))
                throw new ArgumentNullException(nameof(appId));
            if (string.IsNullOrEmpty(appKey))
                throw new ArgumentNullException(nameof(appKey));
            if (string.IsNullOrEmpty(content))
                throw new ArgumentNullException(nameof(content));
            if (string.IsNullOrEmpty(signature))
                throw new ArgumentNullException(nameof(signature));

            // Use request's application ID to get secret from vault.
            ClientSecret? appSecret = Secrets.GetSecret(appId, appKey);

            // The returned secret must echo the same ID and key, so a lookup that falls back to
            // some other entry is still rejected.
            if (appSecret == null || appId != appSecret.AppId || appKey != appSecret.AppKey || string.IsNullOrEmpty(appSecret.Secret))
                throw new AuthenticationException("Unknown client.");

            // The signature is verified by re-signing the content with the client's secret and
            // comparing the two strings in constant time.
            string verify = Signing.Sign(content, appSecret.Secret);
            if (string.IsNullOrEmpty(verify) || !SignaturesEqual(signature, verify))
                throw new AuthenticationException("Signature is invalid.");
        }
        catch (MADException) { throw; }
        catch (Exception ex)
        {
            // Non-MAD failures, including the argument checks above, all surface under one
            // "invalid" code.
            throw Services.ExceptionFactory.Create(ErrorLevel.Warning, MADErrorCode.AUTHENTICATION_FAILED_INVALID, ex);
        }
    }

    /// <summary>
    /// Try and extract app ID and key from given token.
    /// </summary> 
    public (string appId, string appKey) GetAppIdAndKey(string token)
    {
        // Throws, rather than returning false, if the token cannot be decrypted or read.
        var authenticationToken = ExtractToken(token);
        return (authenticationToken.AppId, authenticationToken.AppKey);
    }

    /// <summary>
    /// Validate authentication request state and return boolean indicating validity.
    /// </summary>
    public bool IsValid(string token)
    {
        try
        {
            if (string.IsNullOrEmpty(token))
                throw new ArgumentNullException(nameof(token));

            // Decryption or deserialization failures are caught below and turn into a false
            // return.
            var authenticationToken = ExtractToken(token);
            if (authenticationToken == null)
                throw new ArgumentException("The given token is invalid.", nameof(token));

            return IsValid(authenticationToken);
        }
        catch (Exception ex)
        {
            // Rethrow any existing MADExceptions
            var mex = ex as MADException ?? Services.ExceptionFactory.Create(ErrorLevel.Error, MADErrorCode.AUTHENTICATION_FAILED_BAD_REQUEST, ex);
            Services.ErrorHandler.HandleException(mex);
            return false;
        }
    }

    /// <summary>
    /// Validation runs in two stages: required fields first (bad request), then time, session and
    /// signature (invalid). Each stage logs and returns false instead of throwing.
    /// </summary>
    private bool IsValid(AuthenticationToken? token)
    {
        // First make sure that all values we need are present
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
        catch (Exception ex)
        {
            // Rethrow any existing MADExceptions
            var mex = ex as MADException ?? Services.ExceptionFactory.Create(ErrorLevel.Error, MADErrorCode.AUTHENTICATION_FAILED_BAD_REQUEST, ex);
            Services.ErrorHandler.HandleException(mex);
            return false;
        }

        // Finally, make sure that the token is what we want it
        try
        {
            // Timestamps are parsed with the current culture, matching how
            // CreateAuthenticationToken writes them with DateTime.ToString().
            if (!DateTime.TryParse(token.Timestamp, out DateTime timestamp) || timestamp > DateTime.UtcNow)
                throw new ArgumentException($"Token's created timestamp ({token.Timestamp}) is invalid.", "token.Timestamp");

            if (!DateTime.TryParse(token.Expires, out DateTime expires) || timestamp > DateTime.UtcNow)
                throw new ArgumentException($"Token's expiration timestamp ({token.Expires}) is invalid.", "token.Expires");

            // Make sure the token is not rotten
            if (expires < DateTime.UtcNow)
                throw new ArgumentException($"Token has expired (timestamp='{timestamp}').", "token.Timestamp");

            // In case them dates are fucked and released by employees
            if ((timestamp + ExpirationSpan) < DateTime.UtcNow)
                throw new ArgumentException($"Token has expired (timestamp='{timestamp}').", "token.Timestamp");

            // And it's the right session
            if (Services.Runtime.SessionGuid.ToString("D") != token.ServiceAppSessionId)
                throw new ArgumentException("ServiceApp's session doesn't match.", "token.ServiceAppSessionId");

            // And it has not been edited
            if (!IsSignatureValid(token.Value, token.Signature))
                throw new InvalidOperationException("Token has been altered and is therefore invalid.");
        }
        catch (Exception ex)
        {
            // Rethrow any existing MADExceptions
            var mex = ex as MADException ?? Services.ExceptionFactory.Create(ErrorLevel.Error, MADErrorCode.AUTHENTICATION_FAILED_INVALID, ex);
            Services.ErrorHandler.HandleException(mex);
            return false;
        }

        // Reached only when both validation stages pass.
        return true;
    }
    #endregion

    #region Private methods
    private void ValidateAuthenticationRequest(AuthenticationRequest request)
    {
        try
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // Make sure all required values are present
            if (string.IsNullOrEmpty(request.AppId))
                throw new ArgumentException("Required value is missing.", "request.AppId");

            if (string.IsNullOrEmpty(request.AppKey))
                throw new ArgumentException("Required value is missing.", "request.AppKey");

            // The app key must parse as a GUID; any other format is rejected before the secret
            // store is queried.
            if (!Guid.TryParse(request.AppKey, out _)) // Client's key's invalid
                throw new ArgumentException("Provided value is invalid.", "request.AppKey");

            if (request.ApiVersion == null)
                throw new ArgumentException("Provided value is invalid.", "request.ApiVersion");

            // A nonce is what saves the day in case of escape route (request spoofing).
            if (string.IsNullOrEmpty(request.Nonce))
                throw new ArgumentException("Required value is missing.", "request.Nonce");

            // A signature signs all the data above (except the secret of course).
            if (string.IsNullOrEmpty(request.Signature))
                throw new ArgumentException("Required value is missing.", "request.Signature");

            // Content is the payload the client signed; it must be present for
            // AuthenticateSignature to recompute the signature.
            if (string.IsNullOrEmpty(request.Content))
                throw new ArgumentException("Required value is missing.", "request.Content");

            if (string.IsNullOrEmpty(request.ApiSessionId))
                throw new ArgumentException("Required value is missing.", "request.ApiSessionId");
        }
        catch (MADException) { throw; }
        catch (Exception ex)
        {
            // Argument failures are reported as a bad request at warning level; existing
            // MADExceptions pass through unchanged.
            throw Services.ExceptionFactory.Create(ErrorLevel.Warning, MADErrorCode.AUTHENTICATION_FAILED_BAD_REQUEST, ex);
        }
    }

    private string CreateAuthenticationToken(AuthenticationRequest request)
    {
        try
        {
            // Populate token
            DateTime created = DateTime.UtcNow;

            // The token records both the client's API session and this runtime's session GUID.
            // IsValid rejects it once either no longer matches.
            AuthenticationToken apiToken = new AuthenticationToken
            {
                AppId = request.AppId,
                AppKey = request.AppKey,
                ApiVersion = request.ApiVersion.ToString(),
                ApiSessionId = request.ApiSessionId,

                ServiceAppSessionId = Runtime.SessionGuid.ToString("D"),

                // (Always create tokens using UTC!)
                Timestamp = created.ToString(),
                Expires = (created + ExpirationSpan).ToString()
            };

            // Generate & set signature since signature then is actually token -> re-serialize it
            string data = SerializationUtils.SerializeToJSON(apiToken);
            // The token is signed with its Signature field still unset, then serialized again with
            // the signature included, and that second form is encrypted.
            apiToken.Signature = Sign(apiToken.Value);
            data = SerializationUtils.SerializeToJSON(apiToken);

            // The caller gets only the encrypted text, so the token's fields cannot be read
            // without the crypter secret.
            return Encrypt(data);
        }
        catch (MADException) { throw; }
        catch (Exception ex)
        {
            throw Services.ExceptionFactory.Create(ErrorLevel.Warning, MADErrorCode.AUTHENTICATION_FAILED_INTERNAL, ex);
        }
    }

    /// <summary>
    /// Extract an authentication token.
    /// </summary>
    private AuthenticationToken? ExtractToken(string token)
    {
        if (token == null)
            throw new ArgumentNullException(nameof(token));

        // Merge token into session
        var apiToken = Decrypt<AuthenticationToken>(token);
        // May return null if the decrypted JSON does not deserialize; callers check for that.
        return apiToken;
    }
    #endregion
}
