/*
 * Routes every combination asynchronously and returns each combination result paired with a memory
 * stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface ICombinationRouter
    {
        Task<List<(CombinationRoutingResult, MemoryStream)>> RouteAllCombinationsAsync(CombinationRouterParameters parameters);
    }
}
