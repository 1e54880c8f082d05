/*
 * Issues random nonces and records used ones, so each nonce can be consumed once. Every member
 * locks on one object; because C# locks are reentrant, TryUseNonce can call UseNonce while already
 * holding it.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviLix.AutoDesign.Common.Services.Auth
{
    public class NonceService : INonceService
    {
        private readonly object accessLock = new object();
        HashSet<string> UsedNonces { get; } = new HashSet<string>();

        public string GetNonce()
        {
            lock (accessLock)
            {
                string result = String.Empty;
                do
                {
                    // Produces 32 hex digits without hyphens and draws again if the value was
                    // already used. The result is not recorded, so only UseNonce marks a nonce as
                    // used.
                    result = Guid.NewGuid().ToString("N");
                } while (UsedNonces.Contains(result));

                return result;
            }
        }

        public bool IsNonceUsed(string nonce)
        {
            lock (accessLock)
            {
                return UsedNonces.Contains(nonce);
            }
        }

        /// <summary>
        /// Turns the exceptions UseNonce throws for an empty or reused nonce into false.
        /// </summary>
        public bool TryUseNonce(string nonce)
        {
            lock (accessLock)
            {
                try
                {
                    UseNonce(nonce);
                    return true;
                }
                catch (Exception )
                {
                    return false;
                }
            }
        }
        
        public void UseNonce(string nonce)
        {
            lock (accessLock)
            {
                if (string.IsNullOrEmpty(nonce)) throw new ArgumentNullException(nameof(nonce));
                if (UsedNonces.Contains(nonce)) throw new InvalidOperationException("The given nonce (" + nonce + ") has already been used.");

                UsedNonces.Add(nonce);
            }
        }
    }
}
