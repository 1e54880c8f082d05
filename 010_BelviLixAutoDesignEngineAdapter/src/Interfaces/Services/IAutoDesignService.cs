/*
 * Declares the single operation that turns an auto-design parameter set into a result.
 */
using BelviLix.AutoDesign.Models.Interfaces;

namespace BelviLix.AutoDesign.Engine.Adapter.Interfaces.Services
{
    public interface IAutoDesignService
    {
        IMADResult Solve(IMADParameter parameterProvider);
    }
}
