/*
 * Names attraction and repulsion effects at three ranges each, plus None. Members serialize under
 * their identifiers, with values 0 for None, 1–3 for Attract and 4–6 for Repel.
 */
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models.Enums
{
    [DataContract(Name = nameof(ObstacleEffectType), Namespace = "", IsReference = false)]
    public enum ObstacleEffectType
    {
        [EnumMember(Value = "None")] None,
        [EnumMember(Value = "AttractShort")] AttractShort,
        [EnumMember(Value = "AttractMedium")] AttractMedium,
        [EnumMember(Value = "AttractLong")] AttractLong,
        [EnumMember(Value = "RepelShort")] RepelShort,
        [EnumMember(Value = "RepelMedium")] RepelMedium,
        [EnumMember(Value = "RepelLong")] RepelLong,
    }
}
