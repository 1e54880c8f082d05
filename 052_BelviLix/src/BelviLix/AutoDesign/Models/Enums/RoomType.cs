using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models.Enums
{
    /// <summary>
    /// Restricted is pinned to 100, so appending members after ColdStorage never collides with it.
    /// </summary>
    [DataContract(Name = nameof(ObstacleType), Namespace = "", IsReference = false)]
    public enum RoomType
    {
        [EnumMember(Value = "None")] None,
        [EnumMember(Value = "Kitchen")] Kitchen,
        [EnumMember(Value = "LivingRoom")] LivingRoom,
        [EnumMember(Value = "Bedroom")] Bedroom,
        [EnumMember(Value = "Office")] Office,
        [EnumMember(Value = "Bathroom")] Bathroom,
        [EnumMember(Value = "Corridor")] Corridor,
        [EnumMember(Value = "Technical")] Technical,
        [EnumMember(Value = "Storage")] Storage,
        [EnumMember(Value = "ColdStorage")] ColdStorage,
        [EnumMember(Value = "NonManaged")] NonManaged,
        [EnumMember(Value = "Normal")] Normal,
        [EnumMember(Value = "WithLargeTemperatureFluctuation")] WithLargeTemperatureFluctuation,
        [EnumMember(Value = "NearbyExteriorNotForFurtherRetriction")] NearbyExteriorNotForFurtherRetriction,
        [EnumMember(Value = "NearbdExteriorWithFurtherRetriction")] NearbdExteriorWithFurtherRetriction,
        [EnumMember(Value = "ExteriorFurtherRetriction")] ExteriorFurtherRetriction,
        [EnumMember(Value = "OutdoorWithLargeTemperatureFluctuation")] OutdoorWithLargeTemperatureFluctuation,
        [EnumMember(Value = "Indoor")] Indoor,
        [EnumMember(Value = "IndoorAddBranchRooms")] IndoorAddBranchRooms,
        [EnumMember(Value = "Other")] Other,
        [EnumMember(Value = "StairIndoor")] StairIndoor,
        [EnumMember(Value = "HeatedPartition")] HeatedPartition,
        [EnumMember(Value = "Default")] Default,
        [EnumMember(Value = "ClassifiedRoom")] ClassifiedRoom,
        [EnumMember(Value = "Structure")] Structure,
        /// <summary>
        /// Explicit 100 keeps its number stable when members are added above it.
        /// </summary>
        [EnumMember(Value = "Restricted")] Restricted = 100,
    }
}
