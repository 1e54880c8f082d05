using System.Collections.Generic;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    /// <summary>
    /// Compares configuration objects by value, so an unchanged online configuration is not applied twice.
    /// </summary>
    public interface IMADEqualityComparer : IEqualityComparer<object>
    {
    }
}
