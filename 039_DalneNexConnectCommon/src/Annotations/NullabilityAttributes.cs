/*
 * Marker attributes and enums for nullability and assertion annotations. They have no behaviour of
 * their own; only their presence on an element carries meaning.
 */
using System;

namespace DalneNex.Connect.Common.Annotations
{
    /// <summary>The marked element is never null.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter)]
    public sealed class NotNullAttribute : Attribute
    {
    }

    /// <summary>The marked element may be null.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }

    public enum AssertionConditionType
    {
        /// <summary>
        /// Every value is given explicitly, so reordering the members does not change their
        /// numbers.
        /// </summary>
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3,
    }

    [Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        /// <summary>
        /// UpdatedContent is ModifyExistingContent (2) plus the bit 4, which no member holds alone,
        /// so UpdatedContent.HasFlag(ModifyExistingContent) is true.
        /// </summary>
        UpdatedContent = 6,
    }
}
