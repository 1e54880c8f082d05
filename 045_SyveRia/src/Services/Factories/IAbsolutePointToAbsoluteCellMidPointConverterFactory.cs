/*
 * Chooses the point-to-cell-midpoint converter for a space and routing type, with the same
 * signature that IMcAutoRouter exposes.
 */
using SyveRia.Enums;
using SyveRia.Interfaces;
using SyveRia.Models;

namespace SyveRia.Services.Factories
{
    public interface IAbsolutePointToAbsoluteCellMidPointConverterFactory
    {
        IAbsolutePointToAbsoluteCellMidPointConverter GetPointConverter(
            AutoRouterSpace space,
            RoutingType routingType);
    }
}
