/*
 * Plain data for an authentication request: app identity, API version, content, timestamp, nonce,
 * signature and API session id, with no logic of its own.
 */
using System;

namespace BelviLix.AutoDesign.Common.Models.Auth
{
    internal class AuthenticationRequest
    {
        #region Properties

        public string AppId { get; set; }
        public string AppKey { get; set; }

        public Version ApiVersion { get; set; }
        public string Content { get; set; }

        public DateTime Timestamp { get; set; }
        public string Nonce { get; set; }

        public string Signature { get; set; }

        public string ApiSessionId { get; set; }

        #endregion
    }
}
