using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Models;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    /// <summary>
    /// Reads a shared property by id and key.
    /// </summary>
    public interface ISharedDataAcquireService
    {
        string AcquireProperty(DataShareId id, string key);
    }
}
