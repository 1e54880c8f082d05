/*
 * Serializable error record in which only ErrorCode is required on the wire. EmitDefaultValue
 * false drops the null messages on write. ErrorCode must be set before writing, because a required
 * member that is null is not emitted and the serializer rejects that.
 */
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;

namespace BelviLix.AutoDesign.Models.Data.Result
{
    /// <summary>
    /// Data contract for the error that stopped a run.
    /// </summary>
    [DataContract(Name = "Error", Namespace = "", IsReference = false)]
    public class Error : IError
    {
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "ErrorCode")]
        public string ErrorCode { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "FriendlyMessage")]
        public string FriendlyMessage { get; set; }

        [DataMember(EmitDefaultValue = false, IsRequired = false, Name = "DeveloperMessage")]
        public string DeveloperMessage { get; set; }
    }
}
