/*
 * Immutable host and port pair for reaching the routing service; a null or empty host is rejected
 * at construction.
 */
using System;

namespace BelviLix.AutoDesign.Common.Models
{
    public class RoutingServiceConnectionInfo
    {
        public string HostAddress { get; }
        public int Port { get; }

        public RoutingServiceConnectionInfo(string hostAddress, int port)
        {
            if (string.IsNullOrEmpty(hostAddress))
                throw new ArgumentException($"Host address cannot be null/empty", nameof(hostAddress));

            HostAddress = hostAddress;
            Port = port;
        }

        /// <summary>
        /// String names matching the two property names, usable as keys when these values are
        /// shared by name.
        /// </summary>
        public class SharedProperties
        {
            public static string HostAddress => "HostAddress";
            public static string Port => "Port";
        }
    }
}
