/*
 * Registers conversion functions between pairs of types and converts objects.
 */
using System;
using System.Linq;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    /// <summary>
    /// Takes the source object and returns the converted one.
    /// </summary>
    public delegate object TypeConversion(object obj);

    public interface ITypeConversionServices
    {
        void AddConversion(Type from, Type to, TypeConversion method);

        B Convert<A, B>(A obj);
        object Convert(object obj, Type to);
        object Convert(object obj, Type to, Type from);
    }
}
