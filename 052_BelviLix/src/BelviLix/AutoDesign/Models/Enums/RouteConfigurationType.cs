/*
 * Selects a routing pattern for IRouteOptions.RouteConfigurationType. Each member serializes as
 * its own name, with values from None = 0 to StraightToTee = 14.
 */
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models.Enums
{
    /// <summary>
    /// No XML namespace is attached to the contract.
    /// </summary>
    [DataContract(Name = nameof(RouteConfigurationType), Namespace = "", IsReference = false)]
    public enum RouteConfigurationType
    {
        [EnumMember(Value = "None")] None,
        [EnumMember(Value = "DifferentDirectionSystems")] DifferentDirectionSystems,
        [EnumMember(Value = "SameDirectionSystems")] SameDirectionSystems,
        [EnumMember(Value = "RowPattern")] RowPattern,
        [EnumMember(Value = "DoubleRowPattern")] DoubleRowPattern,
        [EnumMember(Value = "SpiralPattern")] SpiralPattern,
        /// <summary>
        /// Default is 6, not 0, so an unset field of this type holds None rather than Default.
        /// </summary>
        [EnumMember(Value = "Default")] Default,
        [EnumMember(Value = "Parallel")] Parallel,
        [EnumMember(Value = "Serial")] Serial,
        [EnumMember(Value = "Regular")] Regular,
        [EnumMember(Value = "ShortestRoute")] ShortestRoute,
        [EnumMember(Value = "Meander")] Meander,
        [EnumMember(Value = "SpiralOutward")] SpiralOutward,
        [EnumMember(Value = "SpiralInward")] SpiralInward,
        [EnumMember(Value = "StraightToTee")] StraightToTee,
    }
}
