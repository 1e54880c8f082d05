/*
 * Local definition of the compiler's nullable-context attribute; its Flag byte gives the default
 * nullability for members inside the annotated scope.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte b)
        {
            Flag = b;
        }
    }
}
