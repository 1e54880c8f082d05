/*
 * Maps the radiator connection default-value interface onto the shared
 * DefaultValues.RadiatorConnection tables: obstacle costs come from the difficulty levels and
 * near-obstacle discounts from the near-cell prefer weights.
 */
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.ML.RadiatorConnections.Score.Interfaces.Services;
using System.Collections.Generic;

namespace SyveRia.Adapter.Services
{
	/// <summary>
	/// Provides and retrieves all default values of RadiatorConnection.
	/// </summary>
	public class RadiatorConnectionsDefaultValues : IRadiatorConnectionsDefaultValues
	{
		/// <summary>
		/// Both getters read the static source on each access instead of caching it.
		/// </summary>
		public Dictionary<ObstacleType, double> ObstacleCosts => DefaultValues.RadiatorConnection.obstacleDifficultyLevels;
		public Dictionary<ObstacleType, double> NearObstacleDiscount => DefaultValues.RadiatorConnection.obstacleNearCellPreferWeight;
	}
}
