using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models.Enums
{
    /// <summary>
    /// Units of an angle value; None is 0, the unset value.
    /// </summary>
    [DataContract(Name = nameof(AngleUnits), Namespace = "", IsReference = false)]
    public enum AngleUnits
    {
        [EnumMember(Value = "None")] None,
        [EnumMember(Value = "Degrees")] Degrees,
        [EnumMember(Value = "Radians")] Radians,
    }
}
