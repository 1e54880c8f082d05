using System;
using BelviLix.AutoDesign.Common.Extensions.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Utils;
using MADErrorCode = BelviLix.AutoDesign.Common.Enums.Internal.ErrorCode;

namespace BelviLix.AutoDesign.Common.Services.Auth;

/// <summary>
/// Base for token services: each subclass supplies its own signing and encryption secrets, while
/// the signing and encryption steps are shared.
/// </summary>
public abstract class AuthServiceBase
{
    #region Constructors
    internal AuthServiceBase(IAppServices services, ISecretService secrets, ISigningService signing, INonceService nonces, IBruteForceProtectionService brutes, IAsymmetricCryptographyService asymmetric)
    {
        Services = services;
        Secrets = secrets;
        Signing = signing;
        Nonces = nonces;
        Brutes = brutes;
        Asymmetric = asymmetric;
    }
    #endregion

    #region Protected properties

    protected IAppServices Services { get; }
    protected ISecretService Secrets { get; }
    protected ISigningService Signing { get; }
    protected INonceService Nonces { get; }
    protected IBruteForceProtectionService Brutes { get; }
    protected IAsymmetricCryptographyService Asymmetric { get; }

    #endregion

    #region Abstracts
    /// <summary>
    /// Login session validity de-facto timespan.
    /// </summary>
    protected virtual TimeSpan ExpirationSpan { get; } = TimeSpan.FromDays(30);

    /// <summary>
    /// String representation of the secret to use. Can be e.g. hardcoded or a secret downloaded from a vault. This is known only by the BelviLix platform.
    /// </summary>
    protected abstract string? SigningSecret { get; }

    /// <summary>
    /// String representation of the secret to use. Can be e.g. hardcoded or a secret downloaded from a vault. This also known by a client app. This is different from the SigningSecret because a signature can be used to validate request authenticity (that client is who they say they are).
    /// </summary>
    protected abstract string? CrypterSecret { get; }
    #endregion

    #region Protected methods
    /// <summary>
    /// Sign given content.
    /// </summary>
    protected string? Sign(string content) 
    {
        // Locking on the shared signing service serializes all signing by this instance, because
        // the service object may be shared.
        lock (Signing)
        {
            return Signing.Sign(content, SigningSecret);
        }
    }

    /// <summary>
    /// Make sure signature is valid.
    /// </summary>
    protected bool IsSignatureValid(string content, string signature)
    {
        // Re-sign content to verify authenticity
        lock (Signing)
        {
            string? verify = Signing.Sign(content, SigningSecret);
            // A null signature only matches a null re-signature.
            return SignaturesEqual(signature, verify);
        }
    }

    /// <summary>
    /// Compares two signatures in a time that depends only on their lengths, so the time taken
    /// shows nothing of how much of a signature matches. A null only matches a null.
    /// </summary>
    protected static bool SignaturesEqual(string? signature, string? verify)
    {
        if (signature == null || verify == null)
            return signature == verify;
        int difference = signature.Length ^ verify.Length;
        for (int i = 0; i < signature.Length && i < verify.Length; i++)
            difference |= signature[i] ^ verify[i];
        return difference == 0;
    }

    /// <summary>
    /// Encrypt object.
    /// </summary>
    protected string? Encrypt(object obj)
    {
        if (obj == null)
            throw new ArgumentNullException(nameof(obj));

        // A string is encrypted as it is; any other object is serialized to JSON first.
        string data = (obj.GetType() == typeof(String) ? (String)obj : SerializationUtils.SerializeToJSON(obj))!;
        return Encrypt(data);
    }

    /// <summary>
    /// Encrypt string.
    /// </summary>
    protected string? Encrypt(string str)
    {
        // Hash and clear out any data
        lock (Asymmetric)
        {
            // The shared crypto service is re-initialized with this subclass's secret inside the
            // lock, so the two token services can share it without mixing keys.
            Asymmetric.Initialize(null, CrypterSecret);
            return Asymmetric.Encrypt(str);
        }
    }

    /// <summary>
    /// Decrypt object.
    /// </summary>
    protected T? Decrypt<T>(string str) where T : class
    {
        if (str == null)
            throw new ArgumentNullException(nameof(str));

        // Returns null when the decrypted text does not deserialize to T.
        return SerializationUtils.DeserializeFromJSON<T>(Decrypt(str));
    }

    /// <summary>
    /// Decrypt string.
    /// </summary>
    protected string? Decrypt(string str)
    {
        if (str == null)
            throw new ArgumentNullException(nameof(str));

        // Hash and clear out any data
        lock (Asymmetric)
        {
            // This must run under the same lock as Encrypt, because initializing and decrypting
            // are two separate calls on shared state.
            Asymmetric.Initialize(null, CrypterSecret);
            return Asymmetric.Decrypt(str);
        }
    }
    #endregion
}
