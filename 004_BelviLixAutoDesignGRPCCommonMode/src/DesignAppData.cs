/*
 * Describes the calling design application for a handshake as a data contract. Identity, public
 * key and version are required and always written, while the user, session, platform, culture and
 * title fields are optional and dropped when unset.
 */
using System;
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.GRPC.Common.Models
{
    /// <summary>
    /// An empty namespace keeps the serialized element names unqualified, as in the other contracts
    /// here.
    /// </summary>
    [DataContract(Name = "DesignAppData", Namespace = "")]
    public class DesignAppData
    {
        [DataMember(Name = "AppId", IsRequired = true, EmitDefaultValue = true)]
        public string AppId { get; set; }

        [DataMember(Name = "PublicKey", IsRequired = true, EmitDefaultValue = true)]
        public string PublicKey { get; set; }

        [DataMember(Name = "Version", IsRequired = true, EmitDefaultValue = true)]
        public Version Version { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, a null value is left out of the output instead of being
        /// written as an empty element.
        /// </summary>
        [DataMember(Name = "UserId", IsRequired = false, EmitDefaultValue = false)]
        public string UserId { get; set; }

        [DataMember(Name = "SessionId", IsRequired = false, EmitDefaultValue = false)]
        public string SessionId { get; set; }

        [DataMember(Name = "PlatformType", IsRequired = false, EmitDefaultValue = false)]
        public string PlatformType { get; set; }

        [DataMember(Name = "PlatformVersion", IsRequired = false, EmitDefaultValue = false)]
        public Version PlatformVersion { get; set; }

        [DataMember(Name = "Culture", IsRequired = false, EmitDefaultValue = false)]
        public string Culture { get; set; }

        [DataMember(Name = "Title", IsRequired = false, EmitDefaultValue = false)]
        public string Title { get; set; }
    }
}
