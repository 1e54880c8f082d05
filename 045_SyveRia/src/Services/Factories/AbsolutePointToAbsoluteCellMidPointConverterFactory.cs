/*
 * Chooses a point converter from the routing type. Both cell-division types get a converter bound
 * to the given space, while dynamic positions get one that takes no space.
 */
using System;
using SyveRia.Enums;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Services.Routers.Cell;
using SyveRia.Services.Routers.DynamicPath;

namespace SyveRia.Services.Factories
{
  public class AbsolutePointToAbsoluteCellMidPointConverterFactory : IAbsolutePointToAbsoluteCellMidPointConverterFactory
  {
    public IAbsolutePointToAbsoluteCellMidPointConverter GetPointConverter(AutoRouterSpace space, RoutingType routingType)
    {
      switch (routingType)
      {
        case RoutingType.DivideToCells:
        case RoutingType.DivideToCellsDynamic:
        {
          return new CellRouterPointConverter(space);
        }
        case RoutingType.DynamicPositions:
        {
          return new DynamicRouterPointConverter();
        }
        default:
          // This is reached by any RoutingType value without a case above.
          throw new ArgumentOutOfRangeException();
      }
    }
  }
}
