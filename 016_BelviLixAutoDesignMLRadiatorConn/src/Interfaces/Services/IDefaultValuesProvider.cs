/*
 * Declares a provider of radiator-connection defaults, whose two dictionaries map obstacle types
 * to costs and to near-obstacle discounts.
 */
using System.Collections.Generic;
using BelviLix.AutoDesign.Models.Enums;

namespace BelviLix.AutoDesign.ML.RadiatorConnections.Score.Interfaces.Services;

public interface IDefaultValuesProvider
{
    IRadiatorConnectionsDefaultValues RadiatorConnections { get; }
}

public interface IRadiatorConnectionsDefaultValues
{
    Dictionary<ObstacleType, double> ObstacleCosts { get; }
    Dictionary<ObstacleType, double> NearObstacleDiscount { get; }
}
