/*
 * Produces the starting radiator order: radiators named in FixedRadiatorOrdering come first in
 * that order, followed by the rest in input order; with no fixed ordering, the input order is
 * kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Internal;

namespace RadiatorConnections.BL.Services.Internal
{
	public class InitialRadiatorOrderService : IInitialRadiatorOrderService
	{
		public InitialRadiatorOrderServiceResult GetInitialRadiatorOrder(InitialRadiatorOrderServiceParameters parameters)
		{
			List<Radiator> results = new List<Radiator>();

			if (parameters.FixedRadiatorOrdering?.Any() == true)
			{
				// First throws when an id matches no radiator, and a repeated id adds that
				// radiator twice.
				var fixedRadiators = parameters.FixedRadiatorOrdering.Select((radiatorId) => parameters.Radiators.First((r) => r.Id.Equals(radiatorId))).ToList();
				results.AddRange(fixedRadiators);
				var notAdded = parameters.Radiators.Where((r) => !parameters.FixedRadiatorOrdering.Contains(r.Id));
				results.AddRange(notAdded);
			}
			else
			{
				results.AddRange(parameters.Radiators);
			}

	
			return new InitialRadiatorOrderServiceResult()
			{
				OrderedRadiators = results
			};
		}
	}
}
