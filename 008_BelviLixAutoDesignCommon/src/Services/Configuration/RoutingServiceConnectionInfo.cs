/*
 * Immutable host and port for a routing service connection, with the property names also exposed
 * as string constants.
 */
using System;

namespace BelviLix.AutoDesign.Common.Models
{
    public class RoutingServiceConnectionInfo
    {
        public RoutingServiceConnectionInfo(string hostAddress, int port)
        {
            // A null or empty host is rejected, but whitespace passes and the port is not
            // range-checked.
            if (string.IsNullOrEmpty(hostAddress))
            {
                throw new ArgumentException("Host address cannot be null/empty", nameof(hostAddress));
            }

            HostAddress = hostAddress;
            Port = port;
        }

        public string HostAddress { get; }
        public int Port { get; }

        /// <summary>
        /// Returns the literal names "HostAddress" and "Port", which match the property names
        /// above.
        /// </summary>
        public class SharedProperties
        {
            public static string HostAddress
            {
                get
                {
                    return "HostAddress";
                }
            }

            public static string Port
            {
                get
                {
                    return "Port";
                }
            }
        }
    }
}
