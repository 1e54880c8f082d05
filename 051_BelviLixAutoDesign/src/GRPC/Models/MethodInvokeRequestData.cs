using System;

namespace BelviLix.AutoDesign.GRPC.Models
{
    /// <summary>
    /// What a client sends in a method call: the method name, its JSON and the token from the handshake.
    /// </summary>
    internal class MethodInvokeRequestData
    {
        public string App { get; set; }
        public string Key { get; set; }
        public Version APIVersion { get; set; }
        public string Culture { get; set; }
        public string Title { get; set; }
        public string Method { get; set; }
        public string JSON { get; set; }
        public string AuthorizationToken { get; set; }
    }
}
