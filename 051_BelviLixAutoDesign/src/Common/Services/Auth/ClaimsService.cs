/*
 * Keeps each application's claims as one comma-joined string keyed by the AppType name. Claims are
 * registered with AddAppClaims until FreezeClaims is called; after that, registration fails, while
 * HasClaimTo and GetClaims keep reading the stored strings.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using System;
using System.Collections.Generic;
using System.Linq;


namespace BelviLix.AutoDesign.Common.Services.Auth
{
    internal class ClaimsService : IClaimsService
    {
        private const char separator = ',';
        private static string separatorStr = separator.ToString();

        private Dictionary<string, string> Claims = new Dictionary<string, string>();
        private bool claimsFrozen = false;

        public bool HasClaimTo(string appId, string claim)
        {
            if (string.IsNullOrEmpty(appId))
                throw new ArgumentNullException(nameof(appId));

            if (string.IsNullOrEmpty(claim))
                throw new ArgumentNullException(nameof(claim));

            // A claim containing a comma could never equal a single split element, so it is
            // rejected up front.
            if (claim.Contains(separator))
                throw new ArgumentException($"Given claim ({claim}) contains invalid character '{separator}'.", nameof(claim));

            if (!Claims.ContainsKey(appId))
                throw new ArgumentException($"Given appId ({appId}) has no claims.");

            // The joined string is split back into claim names, so only an exact name matches.
            return Claims[appId].Split(separator).Contains(claim);
        }

        public HashSet<string> GetClaims(string appId)
        {
            if (string.IsNullOrEmpty(appId))
                throw new ArgumentNullException(nameof(appId));

            if (!Claims.ContainsKey(appId))
                throw new ArgumentException($"Given appId ({appId}) has no claims.");

            // Returns a fresh set on each call; an app registered with an empty set stored "",
            // which splits into one empty string and gives {""}.
            return new HashSet<string>(Claims[appId].Split(new char[] { separator }));
        }

        public void AddAppClaims(AppType appId, HashSet<ClaimType> claims)
        {
            if (claimsFrozen)
                throw new ApplicationException("Claims are frozen.");

            if (claims == null)
                throw new ArgumentNullException(nameof(claims));

            // Keys use the enum member name, so HasClaimTo and GetClaims need that exact name as
            // the appId string.
            var strAppId = appId.ToString("G");

            if (Claims.ContainsKey(strAppId))
                throw new ArgumentException($"Given appId ({appId}) already exists.");

            string claimsStr = string.Join(separatorStr, claims.ToList().ConvertAll(ct => ct.ToString("G")));
            Claims.Add(strAppId, claimsStr);
        }

        /// <summary>
        /// One-way: there is no unfreeze, and the read methods do not check the flag.
        /// </summary>
        public void FreezeClaims() => claimsFrozen = true;
    }
}
