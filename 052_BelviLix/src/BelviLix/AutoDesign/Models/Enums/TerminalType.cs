using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models.Enums
{
    /// <summary>
    /// The kind of device a terminal is; None is 0, the unset value.
    /// </summary>
    [DataContract(Name = nameof(TerminalType), Namespace = "", IsReference = false)]
    public enum TerminalType
    {
        [EnumMember(Value = "None")] None,
        [EnumMember(Value = "Default")] Default,
        [EnumMember(Value = "Radiator")] Radiator,
        [EnumMember(Value = "Start")] Start,
    }
}
