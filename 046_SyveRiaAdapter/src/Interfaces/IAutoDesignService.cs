using BelviLix.AutoDesign.Models.Interfaces;

namespace SyveRia.Adapter.Interfaces
{
    /// <summary>
    /// Interface for the auto-design service processing routing requests.
    /// </summary>
    public interface IAutoDesignService
    {
        /// <summary>Solves the routing for given <paramref name="parameter"/>.</summary>
        IMADResult Solve(IMADParameter parameter);

        /// <summary>Solves the routing for the parameter and custom providers given by <paramref name="parameterProvider"/>.</summary>
        IMADResult Solve(IDesignParameterProvider parameterProvider);
    }
}
