/*
 * Finds room pattern routing solutions asynchronously from UfhRoutingParameters and returns them
 * as a list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnderfloorHeating.BL.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IUnderfloorHeatingRoomPatternRouter
    {
        Task<List<UfhRoutingSolution>> FindRoomPatternsAsync(UfhRoutingParameters parameters);
    }
}
