/*
 * Exposes the container-supplied radiator connection default values through
 * IDefaultValuesProvider, keeping the instance it was given.
 */
using BelviLix.AutoDesign.ML.RadiatorConnections.Score.Interfaces.Services;

namespace SyveRia.Adapter.Services;

public class DefaultValuesProvider : IDefaultValuesProvider
{
	public DefaultValuesProvider(IRadiatorConnectionsDefaultValues radiatorConnections)
	{
		RadiatorConnections = radiatorConnections;
	}

	public IRadiatorConnectionsDefaultValues RadiatorConnections { get; }
}
