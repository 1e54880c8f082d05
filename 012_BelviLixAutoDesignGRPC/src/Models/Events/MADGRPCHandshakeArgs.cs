/*
 * Event arguments carrying the fields of a handshake request, including its signature data,
 * together with a Reply property for the handshake reply. All properties are settable.
 */
using System;
using System.Globalization;
using BelviLix.AutoDesign.GRPC.Common.Models;

namespace BelviLix.AutoDesign.GRPC.Models.Events
{
	public class MADGRPCHandshakeArgs : EventArgs
	{
		#region Public Properties

		public string App { get; set; }
		public string Key { get; set; }
		public Version Version { get; set; }
		public CultureInfo Culture { get; set; }
		public string Title { get; set; }
		public HandshakeRequestPayload Payload { get; set; }
		public string Nonce { get; set; }
		public DateTime Timestamp { get; set; }
		public string SignedContent { get; set; }
		public string Signature { get; set; }
		public string Token { get; set; }
		public HandshakeReplyData Reply { get; set; }

		#endregion
	}
}
