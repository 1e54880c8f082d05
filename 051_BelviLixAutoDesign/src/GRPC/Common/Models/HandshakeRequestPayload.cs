/*
 * Top-level handshake payload joining the API-side data and the design-app data; both members are
 * required and are written even when null.
 */
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.GRPC.Common.Models
{
    [DataContract(Namespace = "", IsReference = false, Name = "HandshakeRequestPayload")]
    internal class HandshakeRequestPayload
    {
        [DataMember(EmitDefaultValue = true, IsRequired = true, Name = "MADAPI")]
        public MADAPIData MADAPI { get; set; }

        [DataMember(EmitDefaultValue = true, IsRequired = true, Name = "DesignApp")]
        public DesignAppData DesignApp { get; set; }
    }
}
