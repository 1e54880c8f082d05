/*
 * Authorization token data: an authentication string, timestamps, a claim list and a signature,
 * with Value joining them into a single string.
 */
using System.Collections.Generic;
using System.Linq;

namespace BelviLix.AutoDesign.Common.Models.Auth
{
    internal class AuthorizationToken
    {
        #region Properties

        /// <summary>
        /// Joins the fields with colons, with the claims last; Signature is left out.
        /// </summary>
        public string Value => Authentication + ":" + Timestamp + ":" + Expires + ":" + ClaimsValue;

        public string Authentication { get; set; }
        public string Timestamp { get; set; }
        public string Expires { get; set; }
        public List<string> Claims { get; set; }
        /// <summary>
        /// Claims ["read","write"] gives "read,write"; a null Claims list makes string.Join throw
        /// ArgumentNullException, and so does Value.
        /// </summary>
        public string ClaimsValue => string.Join(separatorStr, Claims);
        public string Signature { get; set; }

        #endregion


        #region Fields

        private const char separator = ',';
        private static string separatorStr = $"{separator}";

        #endregion
    }
}
