/*
 * Lists connection kinds for points and routes, each with a DataContract name, so every member
 * serializes as exactly its identifier. Integer values run in declaration order from None = 0 to
 * Branch = 14.
 */
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models.Enums
{
    /// <summary>
    /// The empty namespace leaves the contract name unqualified.
    /// </summary>
    [DataContract(Name = nameof(ConnectionType), Namespace = "", IsReference = false)]
    public enum ConnectionType
    {
        [EnumMember(Value = "None")] None,
        [EnumMember(Value = "Hot")] Hot,
        [EnumMember(Value = "Cold")] Cold,
        [EnumMember(Value = "SupplyHot")] SupplyHot,
        [EnumMember(Value = "ReturnCold")] ReturnCold,
        [EnumMember(Value = "SupplyCold")] SupplyCold,
        [EnumMember(Value = "ReturnHot")] ReturnHot,
        [EnumMember(Value = "Supply")] Supply,
        [EnumMember(Value = "Return")] Return,
        [EnumMember(Value = "Extract")] Extract,
        [EnumMember(Value = "Exhaust")] Exhaust,
        [EnumMember(Value = "Undefined")] Undefined,
        [EnumMember(Value = "Inlet")] Inlet,
        [EnumMember(Value = "Outlet")] Outlet,
        [EnumMember(Value = "Branch")] Branch,
    }
}
