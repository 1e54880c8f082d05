/*
 * Defines the compiler's nullable-annotation attribute inside this assembly so nullable metadata
 * can be emitted on any framework. The single-byte constructor wraps its byte in a one-element
 * array. The array constructor keeps the caller's array reference.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Event |
        AttributeTargets.Field |
        AttributeTargets.GenericParameter |
        AttributeTargets.Parameter |
        AttributeTargets.Property |
        AttributeTargets.ReturnValue,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte b)
        {
            NullableFlags = new byte[] { b };
        }

        public NullableAttribute(byte[] b)
        {
            NullableFlags = b;
        }
    }
}
