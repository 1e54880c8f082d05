/*
 * Publishes a string property under a key for a given share id.
 */
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Models;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    public interface IDataSharingService
    {
        void ShareProperty(DataShareId id, string key, string propertyValue);
    }
}
