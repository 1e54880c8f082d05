using System;

namespace BelviLix.AutoDesign.GRPC.Models
{
    /// <summary>
    /// What a client sends in its handshake: the app's identity and the payload JSON that is encrypted before sending.
    /// </summary>
    internal class HandshakeRequestData
    {
        public string App { get; set; }
        public string Key { get; set; }
        public Version APIVersion { get; set; }
        public string Culture { get; set; }
        public string Title { get; set; }
        public string PayloadJSON { get; set; }
    }
}
