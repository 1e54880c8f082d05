/*
 * Claims are added per app type but looked up by app id string, either as one check or as the
 * whole set.
 */
using BelviLix.AutoDesign.Common.Enums;
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Common.Interfaces.Services.Auth
{
    public interface IClaimsService
    {
        bool HasClaimTo(string appId, string claim);
        HashSet<string> GetClaims(string appId);

        void AddAppClaims(AppType appId, HashSet<ClaimType> claims);
        void FreezeClaims();
    }
}
