using BelviLix.Plugins.Application.ConnectionModule;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Provision;

namespace BelviLix.Plugins.Application.Provision
{
    /// <summary>
    ///     Implements connection module functionalities, which are related to provision product operations.
    /// </summary>
    public abstract class ProvisionConnectionModule : BaseConnectionModule
    {
        /// <summary>
        /// Default returns null, which makes ProvisionApplication.CommandInsert stop; subclasses
        /// override it to return products.
        /// </summary>
        public virtual ProvisionProducts InsertProvisionProduct(ProvisionForVoids provisions)
        {
            return null;
        }
    }
}
