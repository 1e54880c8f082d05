/*
 * Plain settable property bag for a client's credentials, API version, session, timestamp and
 * token hash.
 */
using System;
using BelviLix.AutoDesign.GRPC.Interfaces;

namespace BelviLix.AutoDesign.GRPC.Models
{
	public class AuthenticationData
	{
		public string AppId { get; set; }
		public string AppKey { get; set; }
		public Version ApiVersion { get; set; }
		public string ApiSessionId { get; set; }
		public DateTime Timestamp { get; set; }
		public string TokenHash { get; set; }
	}
}
