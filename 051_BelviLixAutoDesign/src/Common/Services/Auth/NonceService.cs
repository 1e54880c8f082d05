/*
 * Hands out random nonces and records which ones have been spent; all access to the used set goes
 * through one lock.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using System;
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Common.Services.Auth
{
    internal class NonceService : INonceService
    {
        private readonly object accessLock = new object();
        private HashSet<string> UsedNonces { get; } = new HashSet<string>();

        /// <summary>
        /// Only avoids nonces already spent and does not record the new one; callers must pass it
        /// to UseNonce or TryUseNonce.
        /// </summary>
        public string GetNonce()
        {
            lock (accessLock)
            {
                string nonce = string.Empty;

                // Format "N" gives 32 hex digits without hyphens; the loop retries only on a
                // collision with a spent nonce.
                do nonce = Guid.NewGuid().ToString("N");
                while (UsedNonces.Contains(nonce));

                return nonce;
            }
        }

        public bool IsNonceUsed(string nonce)
        {
            lock (accessLock)
                return UsedNonces.Contains(nonce);
        }

        public bool TryUseNonce(string nonce)
        {
            lock (accessLock)
            {
                try
                {
                    // The lock is re-entrant for the same thread, so UseNonce taking it again does
                    // not deadlock; its null, empty or duplicate errors become false.
                    UseNonce(nonce);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public void UseNonce(string nonce)
        {
            lock (accessLock)
            {
                if (string.IsNullOrEmpty(nonce))
                    throw new ArgumentNullException(nameof(nonce));

                if (UsedNonces.Contains(nonce))
                    throw new InvalidOperationException($"The given nonce ({nonce}) has already been used.");

                UsedNonces.Add(nonce);
            }
        }
    }
}
