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
        /// <summary>
        /// Calling Solve always throws.
        /// </summary>
        public IMADResult Solve(IMADParameter parameter)
        {
            throw new NotImplementedException();
        }
    }
}
