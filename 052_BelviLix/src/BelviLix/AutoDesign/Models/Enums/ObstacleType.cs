using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models.Enums
{
    /// <summary>
    /// The EnumMember values match the member names, so renaming a member means keeping its old
    /// string to stay compatible.
    /// </summary>
    [DataContract(Name = nameof(ObstacleType), Namespace = "", IsReference = false)]
    public enum ObstacleType
    {
        /// <summary>
        /// None is 0 and is what an unset obstacle type reads as.
        /// </summary>
        [EnumMember(Value = "None")] None,
        [EnumMember(Value = "Void")] Void,
        [EnumMember(Value = "Device")] Device,
        [EnumMember(Value = "MEP")] MEP,
        [EnumMember(Value = "Visual")] Visual,
        [EnumMember(Value = "InnerWall")] InnerWall,
        [EnumMember(Value = "InnerStructuralWall")] InnerStructuralWall,
        [EnumMember(Value = "OuterWall")] OuterWall,
        [EnumMember(Value = "Other")] Other,
    }
}
