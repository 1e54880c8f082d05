/*
 * Stores client secrets keyed by AppKey and returns one only when both the key and its AppId match
 * the request; otherwise GetSecret returns null.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Models.Auth;
using System;
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Common.Services.Auth
{
    public class SecretService : ISecretService
    {
        private Dictionary<string, ClientSecret> Secrets { get; } = new Dictionary<string, ClientSecret>();

        public ClientSecret? GetSecret(string appId, string appKey)
        {
            if (Secrets.ContainsKey(appKey))
            {
                var secret = Secrets[appKey];
                if (secret.AppId == appId) { return secret; }
            }

            return null;
        }

        public void AddSecret(ClientSecret secret)
        {
            // A second secret with the same AppKey throws instead of replacing the first.
            if(Secrets.ContainsKey(secret.AppKey)) {
                throw new ArgumentException("Key already exists");
            }

            Secrets[secret.AppKey] = secret;
        }
    }
}
