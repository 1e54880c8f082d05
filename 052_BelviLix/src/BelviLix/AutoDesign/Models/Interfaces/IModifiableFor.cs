/*
 * Internal contravariant setter; SetNewValueOf reports success as a bool.
 */
namespace BelviLix.AutoDesign.Models.Interfaces
{
    internal interface IModifiableFor<in T>
    {
        bool SetNewValueOf(T val);
    }
}
