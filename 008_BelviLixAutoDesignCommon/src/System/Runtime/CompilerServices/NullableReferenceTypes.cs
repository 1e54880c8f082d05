/*
 * Declares the two attributes that carry nullable reference type annotations. NullableAttribute
 * holds a flag per type part; NullableContextAttribute holds one default flag for a scope.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field |
        AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// A single flag is wrapped in a one-element array, so readers always see an array.
        /// </summary>
        public NullableAttribute(byte flag)
        {
            NullableFlags = new byte[] { flag };
        }

        /// <summary>
        /// The array is stored as given, without being copied.
        /// </summary>
        public NullableAttribute(byte[] flags)
        {
            NullableFlags = flags;
        }
    }

    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// One flag sets the default nullability for the members inside the annotated scope.
        /// </summary>
        public NullableContextAttribute(byte flag)
        {
            Flag = flag;
        }
    }
}
