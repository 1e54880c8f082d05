/*
 * Holds an optional API version and an endpoint for a web client.
 */
using System;

namespace BelviLix.AutoDesign.Common.Models.Configuration.Online.WebClient
{
    public class ClientArgs
    {
        public Version? Version { get; set; }

        public string Endpoint { get; set; }
    }
}
