/*
 * Reads a list of routing parameter sets from its source.
 */
using SyveRia.Models;
using System.Collections.Generic;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IRoutingParametersReader
    {
        List<RoutingParameters>    ReadParameters();
    }
}
