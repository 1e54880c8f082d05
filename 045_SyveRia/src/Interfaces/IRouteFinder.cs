using SyveRia.Models;

using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Runs a full route search from options.
    /// </summary>
    public interface IRouteFinder
    {
        /// <summary>
        ///      Finds shortest route based on the routing options given and rooms.
        /// </summary>
        /// <param name="options">Routing options.</param>
        /// <returns>
        /// (route found boolean, distance of the shortest route,
        /// List{points of the shortest path})
        /// </returns>
        (bool isValid, double pathLength, List<IPipeworkPart> path) FindShortestRoute(
            McRoutingOptions options);
    }
}
