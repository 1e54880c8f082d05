/*
 * Maps scoring targets to a unified form of the same type.
 */
using SyveRia.Models;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IScoringTargetsUnifier
    {
        ScoringTargets UnifyScoringTargets(ScoringTargets targets);
    }
}
