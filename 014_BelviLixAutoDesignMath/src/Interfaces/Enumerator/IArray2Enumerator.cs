/*
 * Adds a settable Current and the flat and per-dimension positions to a generic enumerator.
 */
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Math.Interfaces.Enumerator
{
    public interface IArray2Enumerator<T> : IEnumerator<T>
    {
        T Current { get; set; }
        int Index { get; }
        int Index0 { get; }
        int Index1 { get; }
    }
}
