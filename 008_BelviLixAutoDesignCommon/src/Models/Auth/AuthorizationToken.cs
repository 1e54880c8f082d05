/*
 * Holds an authorization token whose Value chains the authentication string, time bounds and
 * comma-joined claims.
 */
using BelviLix.AutoDesign.Common.Enums;
using System.Collections.Generic;
using System.Linq;

namespace BelviLix.AutoDesign.Common.Models.Auth
{
    public class AuthorizationToken
    {
        private static string separatorStr = separator.ToString();

        private const char separator = ',';

        public string Value => $"{Authentication}:{Timestamp}:{Expires}:{ClaimsValue}";

        public string Authentication { get; set; }
        public string Timestamp { get; set; }
        public string Expires { get; set; }
        public List<string> Claims { get; set; }
        /// <summary>
        /// For example, Claims ["read","write"] gives "read,write". string.Join throws when Claims
        /// is null, so Value throws too.
        /// </summary>
        public string ClaimsValue => string.Join(separatorStr, Claims);
        public string Signature { get; set; }
    }
}
