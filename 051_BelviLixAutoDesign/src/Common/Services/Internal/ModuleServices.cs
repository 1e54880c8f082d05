/*
 * Concrete module services that add no members, combining ModuleServicesBase with both
 * module-service interfaces.
 */
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services.Internal;

namespace BelviLix.AutoDesign.Common.Services.Internal
{
    internal class ModuleServices : ModuleServicesBase, IModuleServices, Interfaces.Services.IModuleServicesCommon
    {
        /// <summary>
        /// Internal, so only code in this assembly can construct it; every argument goes unchanged
        /// to the base.
        /// </summary>
        internal ModuleServices(Interfaces.Services.IAppServices appServices, IModuleInfo info, IMADErrorCodeFactory errorCodeFactory)
            : base(appServices, info, errorCodeFactory)
        {
        }
    }
}
