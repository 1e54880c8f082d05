/*
 * Describes the MADAPI side of a handshake request: its version, user, session and process. Every
 * member is required and always written.
 */
using System;
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.GRPC.Common.Models
{
    [DataContract(Name = "MADAPIData", Namespace = "")]
    public class MADAPIData
    {
        [DataMember(Name = "Version", IsRequired = true, EmitDefaultValue = true)]
        public Version Version { get; set; }

        [DataMember(Name = "BelviLixUserId", IsRequired = true, EmitDefaultValue = true)]
        public string BelviLixUserId { get; set; }

        [DataMember(Name = "SessionId", IsRequired = true, EmitDefaultValue = true)]
        public string SessionId { get; set; }

        /// <summary>
        /// ProcessId is an int, so if it is never set it is serialized as 0 rather than omitted.
        /// </summary>
        [DataMember(Name = "ProcessId", IsRequired = true, EmitDefaultValue = true)]
        public int ProcessId { get; set; }
    }
}
