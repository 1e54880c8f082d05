/*
 * Handshake result: the shared status fields plus the session id, token and service version.
 */
using System;

namespace BelviLix.AutoDesign.GRPC.Common.Models
{
    internal class HandshakeReplyData : ReplyDataBase
    {
        public string SessionGUID { get; set; }
        public string Token { get; set; }
        public Version ServiceVersion { get; set; }
    }
}
