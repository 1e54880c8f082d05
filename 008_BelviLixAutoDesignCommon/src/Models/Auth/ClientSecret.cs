/*
 * Keeps an app identity alongside a secret held inside a SecureString.
 */
using BelviLix.AutoDesign.Common.Extensions;
using System.Security;

namespace BelviLix.AutoDesign.Common.Models.Auth
{
    public class ClientSecret
    {
        public string AppId { get; set; }

        public string AppKey { get; set; }

        /// <summary>
        /// All reads and writes go through the GetValue and SetValue extensions.
        /// </summary>
        private readonly SecureString _Secret = new();

        public string Secret
        {
            get => _Secret.GetValue();
            set => _Secret.SetValue(value);
        }
    }
}
