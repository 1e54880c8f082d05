/*
 * In-memory secret store indexed by app key; a lookup succeeds only when the stored secret's AppId
 * also matches.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Models.Auth;
using System;
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Common.Services.Auth
{
    internal class SecretService : ISecretService
    {
        private Dictionary<string, ClientSecret> Secrets { get; } = new Dictionary<string, ClientSecret>();

        public ClientSecret GetSecret(string appId, string appKey)
        {
            if (Secrets.ContainsKey(appKey))
            {
                ClientSecret secret = Secrets[appKey];
                if (secret.AppId == appId)
                    return secret;
            }

            // An unknown key and a mismatched app id both give null.
            return null;
        }

        public void AddSecret(ClientSecret secret)
        {
            // Keys are unique: adding a second secret with the same AppKey throws instead of
            // replacing the first.
            if (Secrets.ContainsKey(secret.AppKey))
                throw new ArgumentException("Key already exists");

            Secrets[secret.AppKey] = secret;
        }
    }
}
