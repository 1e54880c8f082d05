/*
 * Bundles the MADAPI side and the design-app side of a handshake request into one data contract.
 */
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.GRPC.Common.Models
{
    [DataContract(Name = "HandshakeRequestPayload", Namespace = "")]
    public class HandshakeRequestPayload
    {
        /// <summary>
        /// Both parts are required, so input missing either element fails to deserialize.
        /// </summary>
        [DataMember(Name = "MADAPI", IsRequired = true, EmitDefaultValue = true)]
        public MADAPIData MADAPI { get; set; }

        [DataMember(Name = "DesignApp", IsRequired = true, EmitDefaultValue = true)]
        public DesignAppData DesignApp { get; set; }
    }
}
