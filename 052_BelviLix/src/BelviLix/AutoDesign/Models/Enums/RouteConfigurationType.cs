using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models.Enums
{
    /// <summary>
    /// Members serialize by their EnumMember strings; None is 0, the unset value.
    /// </summary>
    [DataContract(Name = nameof(RouteConfigurationType), Namespace = "", IsReference = false)]
    public enum RouteConfigurationType
    {
        [EnumMember(Value = "None")] None,
        /// <summary>
        /// Each value is a configuration choice, and the string goes out over the wire as written.
        /// </summary>
        [EnumMember(Value = "DifferentDirectionSystems")] DifferentDirectionSystems,
        [EnumMember(Value = "SameDirectionSystems")] SameDirectionSystems,
        [EnumMember(Value = "RowPattern")] RowPattern,
        [EnumMember(Value = "DoubleRowPattern")] DoubleRowPattern,
        [EnumMember(Value = "SpiralPattern")] SpiralPattern
    }
}
