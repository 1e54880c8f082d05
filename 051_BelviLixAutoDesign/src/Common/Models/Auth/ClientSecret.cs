using System.Security;
using BelviLix.AutoDesign.Common.Extensions;

namespace BelviLix.AutoDesign.Common.Models.Auth
{
    /// <summary>
    /// Client credentials whose secret is held in a SecureString and read or written through
    /// GetValue/SetValue extension helpers.
    /// </summary>
    internal class ClientSecret
    {
        #region Properties

        public string AppId { get; set; }
        public string AppKey { get; set; }

        public string Secret { get => _Secret.GetValue(); set => _Secret.SetValue(value); }

        #endregion


        #region Private Fields

        /// <summary>
        /// Created empty with each instance, so Secret is usable before any value is assigned.
        /// </summary>
        private SecureString _Secret = new SecureString();

        #endregion
    }
}
