using BelviLix.AutoDesign.Engine.Adapter.Interfaces.Services;
using BelviLix.AutoDesign.Engine.Interfaces.Services;
using BelviLix.AutoDesign.Models.Interfaces;
using System;

namespace BelviLix.AutoDesign.Engine.Adapter.Services
{
    /// <summary>
    /// Registered by Installer under both interfaces as transient, and kept out of the namespace
    /// scan by HasCustomResolve.
    /// </summary>
    public class AutoDesignService : IAutoDesignService, IRoutingService<IMADParameter, IMADResult>
    {
        // The router the repo holds: the SyveRia adapter's service.
        private readonly SyveRia.Adapter.Interfaces.IAutoDesignService _router;

        public AutoDesignService(SyveRia.Adapter.Interfaces.IAutoDesignService router)
        {
            _router = router;
        }

        /// <summary>
        /// Hands the parameter to the SyveRia adapter's router.
        /// </summary>
        public IMADResult Solve(IMADParameter parameter)
        {
            return _router.Solve(parameter);
        }
    }
}
