/*
 * Classifies rooms for IRoom.Type, with members serialized under strings that repeat each
 * identifier exactly. Values follow declaration order from None = 0 up to ROUTING_AREA = 35, and
 * only Restricted is pinned, at 100. Adding a member just before Restricted leaves every value
 * unchanged, but inserting one earlier renumbers everything after it up to 35.
 */
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models.Enums
{
    [DataContract(Name = nameof(RoomType), Namespace = "", IsReference = false)]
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
        /// TYPE_A through TYPE_I take values 25 to 33, and the enum gives them no further
        /// definition.
        /// </summary>
        [EnumMember(Value = "TYPE_A")] TYPE_A,
        [EnumMember(Value = "TYPE_B")] TYPE_B,
        [EnumMember(Value = "TYPE_C")] TYPE_C,
        [EnumMember(Value = "TYPE_D")] TYPE_D,
        [EnumMember(Value = "TYPE_E")] TYPE_E,
        [EnumMember(Value = "TYPE_F")] TYPE_F,
        [EnumMember(Value = "TYPE_G")] TYPE_G,
        [EnumMember(Value = "TYPE_H")] TYPE_H,
        [EnumMember(Value = "TYPE_I")] TYPE_I,
        [EnumMember(Value = "OUTERROOM")] OUTERROOM,
        [EnumMember(Value = "ROUTING_AREA")] ROUTING_AREA,
        /// <summary>
        /// Restricted = 100 leaves 36 to 99 unassigned, so casting an integer from that gap yields
        /// a value with no named member, and Enum.IsDefined returns false for it.
        /// </summary>
        [EnumMember(Value = "Restricted")] Restricted = 100,
    }
}
