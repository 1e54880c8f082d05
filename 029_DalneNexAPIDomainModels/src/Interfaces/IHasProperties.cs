/*
 * Contract for types that expose a settable collection of one Property subtype.
 */
using System.Collections.Generic;

namespace DalneNex.API.Domain.Models.Interfaces
{
    public interface IHasProperties<T> where T : Property
    {
        ICollection<T> Properties { get; set; }
    }

}
