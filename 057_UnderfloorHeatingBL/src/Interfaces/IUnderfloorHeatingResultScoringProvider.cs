/*
 * Supplies the scoring settings used to rate heating results.
 */
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IUnderfloorHeatingResultScoringProvider
    {
        public UnderfloorHeatingResultScoring GetResultScoring();
    }
}
