/*
 * Produces the content a method request's signature covers: the request serialized with its
 * Signature field blanked, then Base64-encoded.
 */
using System;
using Google.Protobuf;

namespace BelviLix.AutoDesign.GRPC.Extensions
{
	public static class MADGRPCRequestExtensions
	{
		#region Public Methods

		public static string GetSignedContent(this MADGRPCRequest request)
		{
			if (request == null)
				throw new ArgumentNullException(nameof(request));

			lock (request)
			{
				// Clearing and then restoring the field leaves the request unchanged once the call
				// returns; the lock covers only callers that also lock this instance.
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
