/*
 * Keeps, for each application type name, a comma-joined string of claim names and answers
 * membership and list queries against it. Each app can be added once until FreezeClaims is called;
 * after that AddAppClaims throws, while the queries keep working.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviLix.AutoDesign.Common.Services.Auth
{
    public class ClaimsService : IClaimsService
    {
        private const char separator = ',';
        private static readonly string separatorStr = separator.ToString();

        private Dictionary<string, string> Claims = new();
        private bool claimsFrozen = false;

        public bool HasClaimTo(string appId, string claim)
        {
            if (string.IsNullOrEmpty(appId)) throw new ArgumentNullException(nameof(appId));
            if (string.IsNullOrEmpty(claim)) throw new ArgumentNullException(nameof(claim));
            // A comma could never equal one split entry, so a claim containing one is rejected
            // outright.
            if (claim.Contains(separator)) throw new ArgumentException($"Given claim ({claim}) contains invalid character '{separator}'.", nameof(claim));
            // An appId without stored claims throws rather than returning false; the lookup is
            // case-sensitive against the AppType enum name.
            if (!Claims.ContainsKey(appId)) throw new ArgumentException("Given appId (" + appId + ") has no claims.");

            // The joined string is split and the claim must equal one stored entry exactly.
            return Claims[appId].Split(separator).Contains(claim);
        }

        public HashSet<string> GetClaims(string appId)
        {
            if (string.IsNullOrEmpty(appId)) throw new ArgumentNullException(nameof(appId));
            if (!Claims.ContainsKey(appId)) throw new ArgumentException("Given appId (" + appId + ") has no claims.");

            return new HashSet<string>(Claims[appId].Split(separator));
        }

        public void AddAppClaims(AppType appId, HashSet<ClaimType> claims)
        {
            if (claimsFrozen)
            {
                throw new ApplicationException("Claims are frozen.");
            }
            if (claims == null) throw new ArgumentNullException(nameof(claims));

            var key = appId.ToString("G");
            if (Claims.ContainsKey(key)) throw new ArgumentException($"Given appId ({appId}) already exists.");

            // Claims {A, B} are stored as "A,B"; an empty set is stored as "", which GetClaims
            // returns as a set holding one empty string.
            var values = string.Join(separatorStr, claims.ToList().ConvertAll(ct => ct.ToString("G")));
            Claims.Add(key, values);
        }

        /// <summary>
        /// One-way: nothing here resets the flag.
        /// </summary>
        public void FreezeClaims()
        {
            claimsFrozen = true;
        }
    }
}
