// Stand-in for the generation-2 routing engine (BelviLix.AutoDesign.Engine, not in the repo): only the routing service contract its adapter (010) implements.
namespace BelviLix.AutoDesign.Engine.Interfaces.Services
{
    /// <summary>
    /// Routes a design parameter to a design result.
    /// </summary>
    public interface IRoutingService<TParameter, TResult>
    {
        TResult Solve(TParameter parameter);
    }
}
