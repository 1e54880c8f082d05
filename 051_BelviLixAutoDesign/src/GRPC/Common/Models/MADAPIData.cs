/*
 * API-side part of the handshake payload: version, user id, session id and process id, all
 * required under fixed data contract names.
 */
using System.Runtime.Serialization;
using System;

namespace BelviLix.AutoDesign.GRPC.Common.Models
{
    [DataContract(Namespace = "", IsReference = false, Name = "MADAPIData")]
    internal class MADAPIData
    {
        [DataMember(EmitDefaultValue = true, IsRequired = true, Name = "Version")]
        public Version Version { get; set; }

        [DataMember(EmitDefaultValue = true, IsRequired = true, Name = "BelviLixUserId")]
        public string BelviLixUserId { get; set; }

        [DataMember(EmitDefaultValue = true, IsRequired = true, Name = "SessionId")]
        public string SessionId { get; set; }

        /// <summary>
        /// ProcessId is always written, so an unset value goes out as 0.
        /// </summary>
        [DataMember(EmitDefaultValue = true, IsRequired = true, Name = "ProcessId")]
        public int ProcessId { get; set; }
    }
}
