/*
 * Orders heating solutions using the result scoring weights and user parameters, and returns the
 * ordered list.
 */
using SyveRia.Models;
using System.Collections.Generic;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IUfhSolutionOrderer
    {
        List<UnderfloorHeatingSolution> OrderSolutions(List<UnderfloorHeatingSolution> solutions,
                           UnderfloorHeatingResultScoring resultScoring, UserParameters userParameters);
    }
}
