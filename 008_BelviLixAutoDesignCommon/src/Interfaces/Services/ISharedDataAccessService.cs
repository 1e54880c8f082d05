using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Models;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    /// <summary>
    /// Checks a shared property; accessed tells whether the store was reached, exists whether the
    /// key was present.
    /// </summary>
    public interface ISharedDataAccessService
    {
        int ReTryTimeoutMs { get; set; }

        (bool accessed, bool exists) TryAccessProperty(DataShareId id, string key);
    }
}
