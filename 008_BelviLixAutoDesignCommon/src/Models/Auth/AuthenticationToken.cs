namespace BelviLix.AutoDesign.Common.Models.Auth
{
    public class AuthenticationToken
    {
        /// <summary>
        /// Joins seven fields with colons and leaves out Signature. A null field becomes an empty
        /// segment, so "a", "k" with all else null gives "a:k:::::".
        /// </summary>
        public string Value => $"{AppId}:{AppKey}:{ApiVersion}:{ApiSessionId}:{ServiceAppSessionId}:{Timestamp}:{Expires}";

        public string AppId { get; set; }
        public string AppKey { get; set; }
        public string ApiVersion { get; set; }
        public string ApiSessionId { get; set; }
        public string ServiceAppSessionId { get; set; }
        public string Timestamp { get; set; }
        public string Expires { get; set; }
        public string Signature { get; set; }
    }
}
