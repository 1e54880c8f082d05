// Stand-in for the generation-2 routing engine's service contract (BelviLix.AutoDesign.Engine); the engine itself is not in the repo.
namespace BelviLix.AutoDesign.Engine.Interfaces.Services
{
    /// <summary>
    /// Marks a routing engine's entry for a parameter and result type; the adapter registers its service under it.
    /// </summary>
    public interface IRoutingService<TParameter, TResult>
    {
    }
}
