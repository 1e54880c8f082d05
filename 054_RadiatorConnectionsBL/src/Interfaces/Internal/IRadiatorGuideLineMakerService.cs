/*
 * Declares one method that, for a list of radiators, a routeZmm height and a converter from
 * absolute points to cell midpoints, returns a list of 3D lines.
 */
using System.Collections.Generic;
using MathNet.Spatial.Euclidean;
using MoreLinq;
using SyveRia.Interfaces;
using RadiatorConnections.BL.Models;
using MathNet.Spatial.Euclidean;

namespace RadiatorConnections.BL.Interfaces.Internal
{
    public interface IRadiatorGuideLineMakerService
    {
        List<Line3D> CreateGuideLinesUnderRadiator(List<Radiator> radiators, double routeZmm, IAbsolutePointToAbsoluteCellMidPointConverter pointConverter);
    }
}
