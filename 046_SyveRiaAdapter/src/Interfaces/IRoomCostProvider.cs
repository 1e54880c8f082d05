using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;

namespace SyveRia.Adapter.Interfaces
{
    /// <summary>
    /// Interface for room cost providers, should any custom room cost evaluator should be used during routing.
    /// </summary>
    public interface IRoomCostProvider
    {
        /// <summary>
        /// Gets the cost for given <paramref name="room"/>, optionally comparing it with the default/current (or maybe calculated) <paramref name="currentCost"/>. 
        /// </summary>
        /// <param name="room">The room to get custom cost for.</param>
        /// <param name="currentCost">The default/current (or maybe calculated) cost.</param>
        double GetCostFor(IRoom room, double currentCost);
    }
}
