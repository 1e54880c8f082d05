/*
 * Produces the content a handshake request's signature covers: the request serialized with its
 * Signature field blanked, then Base64-encoded.
 */
using System;
using Google.Protobuf;

namespace BelviLix.AutoDesign.GRPC.Extensions
{
	public static class MADGRPCHandshakeRequestExtensions
	{
		#region Public Methods

		public static string GetSignedContent(this MADGRPCHandshakeRequest request)
		{
			if (request == null)
				throw new ArgumentNullException(nameof(request));

			lock (request)
			{
				// The signature is set aside, cleared, and put back after serializing, so the
				// bytes describe the request as it was before signing; the lock keeps other
				// callers that lock the same request from reading it mid-swap.
				var signature = request.Signature;

				request.Signature = string.Empty;
				var bytes = request.ToByteArray();
				request.Signature = signature;

				return Convert.ToBase64String(bytes);
			}
		}

		#endregion
	}
}
