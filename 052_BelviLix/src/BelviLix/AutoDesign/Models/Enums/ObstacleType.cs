/*
 * Classifies obstacles for IObstacle.Type with forty members. Some overlap in wording, such as
 * OuterWall, WallExternal and ExternalWall, yet stay distinct values (7, 10 and 17). Each
 * EnumMember string equals its identifier, so DataContract serialization writes names, while code
 * that stores the enum as an integer depends on declaration order.
 */
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models.Enums
{
    /// <summary>
    /// With an empty Namespace and IsReference false, the contract name is just ObstacleType, with
    /// no XML namespace.
    /// </summary>
    [DataContract(Name = nameof(ObstacleType), Namespace = "", IsReference = false)]
    public enum ObstacleType
    {
        [EnumMember(Value = "None")] None,
        [EnumMember(Value = "Void")] Void,
        [EnumMember(Value = "Device")] Device,
        [EnumMember(Value = "MEP")] MEP,
        [EnumMember(Value = "Visual")] Visual,
        [EnumMember(Value = "InnerWall")] InnerWall,
        [EnumMember(Value = "InnerStructuralWall")] InnerStructuralWall,
        [EnumMember(Value = "OuterWall")] OuterWall,
        [EnumMember(Value = "Other")] Other,
        [EnumMember(Value = "ObstacleOnly")] ObstacleOnly,
        [EnumMember(Value = "WallExternal")] WallExternal,
        [EnumMember(Value = "WallInternal")] WallInternal,
        [EnumMember(Value = "WallHeated")] WallHeated,
        [EnumMember(Value = "Partition")] Partition,
        [EnumMember(Value = "Window")] Window,
        [EnumMember(Value = "Door")] Door,
        [EnumMember(Value = "InfiltrationDoor")] InfiltrationDoor,
        [EnumMember(Value = "ExternalWall")] ExternalWall,
        [EnumMember(Value = "Default")] Default,
        [EnumMember(Value = "Wall")] Wall,
        [EnumMember(Value = "Chimney")] Chimney,
        [EnumMember(Value = "ElectricWindow")] ElectricWindow,
        [EnumMember(Value = "Stair")] Stair,
        [EnumMember(Value = "ClosedStair")] ClosedStair,
        [EnumMember(Value = "Elevator")] Elevator,
        [EnumMember(Value = "GenericObstacle")] GenericObstacle,
        [EnumMember(Value = "Space")] Space,
        [EnumMember(Value = "Terminal")] Terminal,
        [EnumMember(Value = "PipingElement")] PipingElement,
        [EnumMember(Value = "Outline")] Outline,
        [EnumMember(Value = "BoundaryObstacle")] BoundaryObstacle,
        [EnumMember(Value = "FlexiblePipe")] FlexiblePipe,
        [EnumMember(Value = "GuideLine")] GuideLine,
        /// <summary>
        /// From here on, identifiers and their serialized strings are upper case with underscores,
        /// and they are written and read exactly in that form.
        /// </summary>
        [EnumMember(Value = "RESTRICTED_ROUTING")] RESTRICTED_ROUTING,
        [EnumMember(Value = "COLUMN")] COLUMN,
        [EnumMember(Value = "CEILING")] CEILING,
        [EnumMember(Value = "BEAM")] BEAM,
        [EnumMember(Value = "RADIATOR")] RADIATOR,
        [EnumMember(Value = "UNIT_HEATER")] UNIT_HEATER,
        /// <summary>
        /// ROUTING_AREA is 39 here but 35 in RoomType, so the two enums cannot be cast into each
        /// other by value.
        /// </summary>
        [EnumMember(Value = "ROUTING_AREA")] ROUTING_AREA,
    }
}
