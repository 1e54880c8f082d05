/*
 * Authentication token data whose Value property joins the identifying fields into a single
 * colon-separated string.
 */
namespace BelviLix.AutoDesign.Common.Models.Auth
{
    internal class AuthenticationToken
    {
        #region Properties

        /// <summary>
        /// Fields appear in fixed order and Signature is left out; a null field adds nothing, so
        /// "a", null, "v1"... yields "a::v1:...".
        /// </summary>
        public string Value => AppId + ":" + AppKey + ":" + ApiVersion + ":" + ApiSessionId + ":" + ServiceAppSessionId + ":" + Timestamp + ":" + Expires;

        public string AppId { get; set; }
        public string AppKey { get; set; }

        public string ApiVersion { get; set; }

        public string ApiSessionId { get; set; }
        public string ServiceAppSessionId { get; set; }

        public string Timestamp { get; set; }
        public string Expires { get; set; }
        public string Signature { get; set; }

        #endregion
    }
}
