using BelviLix.AutoDesign.Models.Interfaces;

namespace BelviLix.AutoDesign.Logic.Interfaces.Services
{
    /// <summary>
    /// Runs the routing pipeline: validate, prepare, route with the domain's engine, prepare and validate the result.
    /// </summary>
    public interface IAutomaticDesignRouter
    {
        IMADResult RunRouting(IMADParameter parameter);

        Task<IMADResult> RunRoutingAsync(IMADParameter parameter);

        string RunRoutingSerialized(string parameterJson);

        Task<string> RunRoutingSerializedAsync(string parameterJson);
    }
}
