using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models.Enums
{
    /// <summary>
    /// The kind of design a request is for; it goes over the wire by name.
    /// </summary>
    [DataContract(Name = nameof(DesignDomain), Namespace = "", IsReference = false)]
    public enum DesignDomain
    {
        [EnumMember(Value = "None")] None,
        [EnumMember(Value = "Default")] Default,
        [EnumMember(Value = "Generic")] Generic,
        [EnumMember(Value = "RadiatorHeating")] RadiatorHeating,
        [EnumMember(Value = "UnderfloorHeating")] UnderfloorHeating,
        [EnumMember(Value = "HVAC")] HVAC,
    }
}
