using BelviLix.AutoDesign.ML.RadiatorConnections.Score.Models;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;

namespace BelviLix.AutoDesign.ML.RadiatorConnections.Score.Interfaces.Services;

/// <summary>
/// Service inteface for extracting ml related information from solutions.
/// </summary>
public interface IRouteInformationService
{
    /// <summary>
    /// Extracts useful information from a given solution using provided MAD params.
    /// </summary>
    /// <param name="solution">The given solution.</param>
    /// <param name="madParam">MAD param object.</param>
    /// <returns><see cref="RouteInfo"/> containing all required information.</returns>
    RouteInfo ExtractInfo(IRoutingSolution solution, MADParameter madParam);
}
