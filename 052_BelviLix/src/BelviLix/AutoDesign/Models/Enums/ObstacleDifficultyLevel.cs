/*
 * Grades obstacles from None through Impossible, with values 0 to 4 in declaration order, each
 * serialized under its own name.
 */
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models.Enums
{
    [DataContract(Name = nameof(ObstacleDifficultyLevel), Namespace = "", IsReference = false)]
    public enum ObstacleDifficultyLevel
    {
        [EnumMember(Value = "None")] None,
        [EnumMember(Value = "Easy")] Easy,
        [EnumMember(Value = "Medium")] Medium,
        [EnumMember(Value = "Hard")] Hard,
        [EnumMember(Value = "Impossible")] Impossible,
    }
}
