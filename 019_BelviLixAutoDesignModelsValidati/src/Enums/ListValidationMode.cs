using System;

namespace BelviLix.AutoDesign.Models.Validation.Enums;

/// <summary>
/// Specifies the behavior of validation operations when checking a list against
/// a specific condition.
/// </summary>
[Flags]
public enum ListValidationMode
{
    /// <summary>
    /// No validation mode is specified or applied.
    /// </summary>
    None = 0b_0000_0000,

    /// <summary>
    /// Check the count of the list items rather than the list itself.
    /// Default is to check the list itself.
    /// </summary>
    Count = 0b_0000_0001,

    /// <summary>
    /// Check if the list contains a specified item or one of the items
    /// </summary>
    Contains = 0b_0000_0010,

    /// <summary>
    /// Check if the list does NOT contain a specified item or one of the items
    /// </summary>
    NotContains = 0b_0000_0100,

    /// <summary>
    /// Check if the list contains all of the specified items.
    /// </summary>
    ContainsAll = 0b_0000_1000,
}
