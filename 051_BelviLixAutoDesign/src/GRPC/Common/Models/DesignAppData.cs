/*
 * Describes the calling design application inside the handshake payload, as a data contract with
 * an empty namespace and explicit member names, so the serialized names stay fixed even if the
 * properties are renamed.
 */
using System.Runtime.Serialization;
using System;

namespace BelviLix.AutoDesign.GRPC.Common.Models
{
    [DataContract(Namespace = "", IsReference = false, Name = "DesignAppData")]
    internal class DesignAppData
    {
        /// <summary>
        /// IsRequired makes deserialization fail when AppId, PublicKey or Version is absent, and
        /// EmitDefaultValue writes them even when they are null.
        /// </summary>
        [DataMember(EmitDefaultValue = true, IsRequired = true, Name = "AppId")]
        public string AppId { get; set; }

        [DataMember(EmitDefaultValue = true, IsRequired = true, Name = "PublicKey")]
        public string PublicKey { get; set; }

        [DataMember(EmitDefaultValue = true, IsRequired = true, Name = "Version")]
        public Version Version { get; set; }

        /// <summary>
        /// The optional members are left out of the output while they hold null.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "UserId")]
        public string UserId { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "SessionId")]
        public string SessionId { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "PlatformType")]
        public string PlatformType { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "PlatformVersion")]
        public Version PlatformVersion { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "Culture")]
        public string Culture { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "Title")]
        public string Title { get; set; }
    }
}
