/*
 * Handshake reply that adds a session GUID, token and service version to the shared status fields.
 */
using System;

namespace BelviLix.AutoDesign.GRPC.Common.Models
{
    public class HandshakeReplyData : ReplyDataBase
    {
        public string SessionGUID { get; set; }

        public string Token { get; set; }

        public Version ServiceVersion { get; set; }
    }
}
