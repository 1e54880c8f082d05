using System;
using System.Linq;
using System.Security.Authentication;
using System.Text;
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
/// Authorization service. Can verify session token (authentication token).
/// </summary>
public class AuthorizationService : AuthServiceBase, IAuthorizationService
{
    #region Private fields
    private static string authorizationSigningSecretId = "SAAUTHCLAIMS";
    private static string authorizationSigningSecretKey = "<authorization-signing-secret-key>";
    private static string authorizationTokenSecretId = "SAAUTHCLAIMSTOKEN";
    private static string authorizationTokenSecretKey = "<authorization-token-secret-key>";
    #endregion

    #region Constructors
    internal AuthorizationService(IAppServices services, ISecretService secrets, ISigningService signing, INonceService nonces, IBruteForceProtectionService brutes, IAsymmetricCryptographyService asymmetric, IAuthenticationService authentication, IClaimsService claims) : base(services, secrets, signing, nonces, brutes, asymmetric)
    {
        // The authentication service is required: authorization tokens wrap an authentication
        // token and recheck it on every use.
        Authentication = authentication;
        Claims = claims;
    }
    #endregion

    #region Private properties
    private IRuntimeService Runtime => Services.Runtime;

    private IAuthenticationService Authentication { get; set; }

    private IClaimsService Claims { get; set; }
    #endregion

    #region Protected methods
    protected override string? SigningSecret
    {
        get
        {
            // The secret IDs here differ from the authentication service's, so tokens from one
            // service never verify or decrypt under the other.
            return Secrets.GetSecret(authorizationSigningSecretId, authorizationSigningSecretKey)?.Secret;
        }
    }

    protected override string? CrypterSecret
    {
        get
        {
            // As with authentication, the stored token secret is Base64 and is decoded to text
            // before it is used for encryption.
            return Encoding.UTF8.GetString(Convert.FromBase64String(Secrets.GetSecret(authorizationTokenSecretId, authorizationTokenSecretKey)?.Secret));
        }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Try and authorize given authentication token.
    /// </summary>
    /// <returns>True if authorization succeeds, false if not.</returns>
    public bool TryGetToken(string? client, out string? token)
    {
        try
        {
            // Any failure becomes false with a null token; the reason goes only to the error
            // handler.
            token = GetToken(client);
            return true;
        }
        catch (Exception ex)
        {
            var mex = ex as MADException ?? Services.ExceptionFactory.Create(ErrorLevel.Error, MADErrorCode.AUTHENTICATION_FAILED_INTERNAL, ex);
            Services.ErrorHandler.HandleException(mex);
            token = null;
            return false;
        }
    }

    /// <summary>
    /// Try and authorize authentication token.
    /// </summary>
    /// <exception cref="MADException">Thrown when authorization is not successfull.</exception>
    public string GetToken(string? client)
    {
        // Authenticate
        string? appId;
        AuthorizationToken? token;
        try
        {
            // The client argument is the encrypted authentication token issued by
            // AuthenticationService.
            if (client == null)
                throw new ArgumentNullException(nameof(client));

            // Check if user has client session -> always "Connect" first (initiated by the user!)
            if (!Authentication.IsValid(client))
                throw new ArgumentException("Authentication token is invalid (see log for more information).");

            // Authentication service has already authenticated signature, which means that only the BelviLix platform could have created the token.
            (appId, string? appKey) = Authentication.GetAppIdAndKey(client);

            // An empty app ID would look up no claims, so the request is refused here instead.
            if (string.IsNullOrEmpty(appId))
                throw new ArgumentException("Unable to get client app id from token.");

            if (string.IsNullOrEmpty(appKey))
                throw new ArgumentException("Unable to get client app key from token.");
        }
        catch (Exception ex)
        {
            // Rethrow any existing MADExceptions
            throw ex as MADException ?? Services.ExceptionFactory.Create(ErrorLevel.Error, MADErrorCode.AUTHORIZATION_FAILED_BAD_REQUEST, ex);
        }

        // Authorize
        try
        {
            DateTime created = DateTime.UtcNow;
            // Claims are copied into the token when it is issued, so later changes in the claims
            // service apply only to new tokens.
            token = new AuthorizationToken
            {
                Authentication = client,
                Timestamp = created.ToString(),
                Expires = (created + ExpirationSpan).ToString(),
                Claims = Claims.GetClaims(appId).ToList()
            }; // Valid until this time
        }
        catch (Exception ex)
        {
            throw ex as MADException ?? Services.ExceptionFactory.Create(ErrorLevel.Error, MADErrorCode.AUTHORIZATION_FAILED_INVALID, ex);
        }

        try
        {
            // Generate & set signature since signature then is actually token -> re-serialize it
            string data = SerializationUtils.SerializeToJSON(token);
            // The signature is computed over the token without its Signature field and then added,
            // the same scheme AuthenticationService uses.
            token.Signature = Sign(token.Value);
            data = SerializationUtils.SerializeToJSON(token);

            return Encrypt(data);
        }
        catch (Exception ex)
        {
            throw ex as MADException ?? Services.ExceptionFactory.Create(ErrorLevel.Error, MADErrorCode.AUTHORIZATION_FAILED_INTERNAL, ex);
        }
    }

    /// <summary>
    /// Get boolean indicating whether the given authentication token has access to claim or not (higher-level, named access claim).
    /// </summary>
    public bool IsAuthorized(string? token, string? claim)
    {
        // Try and get the token
        AuthorizationToken? authorizationToken;
        try
        {
            if (string.IsNullOrEmpty(token))
                throw new ArgumentNullException(nameof(token));

            if (string.IsNullOrEmpty(claim))
                throw new ArgumentNullException(nameof(claim));

            // Missing or empty arguments and unreadable tokens are all reported as a bad request,
            // not as invalid.
            authorizationToken = ExtractToken(token);
            if (authorizationToken == null)
                throw new NullReferenceException("Failed to read the given token.");
            if (string.IsNullOrEmpty(authorizationToken.Signature))
                throw new NullReferenceException("Token is missing signature.");

            // A authorization request is the same as an authentication one - we need an authentication token (already authorized).
            if (string.IsNullOrEmpty(authorizationToken.Authentication))
                throw new ArgumentException("Token is missing authentication information.");
        }
        catch (Exception ex)
        {
            // Rethrow any existing MADExceptions
            var mex = ex as MADException ?? Services.ExceptionFactory.Create(ErrorLevel.Error, MADErrorCode.AUTHORIZATION_FAILED_BAD_REQUEST, ex);
            Services.ErrorHandler.HandleException(mex);
            return false;
        }

        try
        {
            // Make sure the token has not been altered (e.g. tempered with serialized claims)
            if (!IsSignatureValid(authorizationToken.Value, authorizationToken.Signature))
                throw new InvalidOperationException("Token has been altered and is therefore invalid.");

            // Make sure authentication token for authorization request is still valid, in case someone has intercepted the request and filed away stolen authentication tokens.
            if (!Authentication.IsValid(authorizationToken.Authentication))
                throw new ArgumentException("Authentication token is invalid (see log for more information).");

            // The token is the authorization itself (can be passed over local NamedIPC settings if needed).
            if (!authorizationToken.Claims.Contains(claim))
                throw new ArgumentException("Token doesn't contain the requested claim (" + claim + ").");
        }
        catch (Exception ex)
        {
            var mex = ex as MADException ?? Services.ExceptionFactory.Create(ErrorLevel.Error, MADErrorCode.AUTHORIZATION_FAILED_INVALID, ex);
            Services.ErrorHandler.HandleException(mex);
            return false;
        }

        // All done
        return true;
    }

    /// <summary>
    /// Try and extract app ID and key from given token.
    /// </summary>
    public (string appId, string appKey) GetAppIdAndKey(string token)
    {
        // Throws if the token cannot be decrypted; unlike IsAuthorized, this method does not turn
        // errors into false.
        var authorizationToken = ExtractToken(token);

        // Extract app ID from authentication token session
        return Authentication.GetAppIdAndKey(authorizationToken.Authentication);
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Extract a authorization token.
    /// </summary>
    private AuthorizationToken? ExtractToken(string token)
    {
        if (token == null)
            throw new ArgumentNullException(nameof(token));

        // Merge token into session
        var apiToken = Decrypt<AuthorizationToken>(token);
        // May be null when the decrypted text does not deserialize; IsAuthorized checks for this.
        return apiToken;
    }
    #endregion
}
