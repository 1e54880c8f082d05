/*
 * Event arguments carrying a method invocation's identity, target method name, JSON payload and
 * signing data, together with a Reply property for the result. All properties are settable.
 */
using System;
using System.Globalization;
using BelviLix.AutoDesign.GRPC.Common.Models;

namespace BelviLix.AutoDesign.GRPC.Models.Events
{
	public class MADGRPCMethodInvokeArgs : EventArgs
	{
		#region Public Properties
		public string AppId { get; set; }
		public string AppKey { get; set; }
		public Version ApiVersion { get; set; }
		public CultureInfo Culture { get; set; }
		public string Title { get; set; }
		public string Method { get; set; }
		public string JSON { get; set; }
		public string Nonce { get; set; }
		public DateTime Timestamp { get; set; }
		public string SignedContent { get; set; }
		public string Signature { get; set; }
		public string Token { get; set; }
		public MethodInvokeReplyData Reply { get; set; }
		#endregion
	}
}
