/*
 * Builds one horizontal guide line per radiator at the route height, running along the radiator's
 * longer side through its centre, with both ends snapped to grid cell middles by the given
 * converter.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models;
using System.Collections.Generic;
using System.Linq;

namespace RadiatorConnections.BL.Services.Internal
{
	public class RadiatorGuideLineMakerService : IRadiatorGuideLineMakerService
	{
		public List<Line3D> CreateGuideLinesUnderRadiator(
			List<Radiator> radiators,
			double routeZmm,
			IAbsolutePointToAbsoluteCellMidPointConverter pointConverter)
		{
			// A null list gives null rather than an empty list.
			if (radiators == null)
			{
				return null;
			}

			var guideLines = radiators.Select(radiator =>
			{
				// When the X and Y sizes are equal the line runs along Y.
				return radiator.Size.X > radiator.Size.Y
					? new Line3D(
						new Point3D(radiator.CenterPosition.X - (radiator.Size.X/2), radiator.CenterPosition.Y, routeZmm),
						new Point3D(radiator.CenterPosition.X + (radiator.Size.X / 2), radiator.CenterPosition.Y, routeZmm))
					: new Line3D(
						new Point3D(radiator.CenterPosition.X, radiator.CenterPosition.Y - (radiator.Size.Y / 2), routeZmm),
						new Point3D(radiator.CenterPosition.X, radiator.CenterPosition.Y + (radiator.Size.Y / 2), routeZmm));
			})
			.Select(line =>
			{
				// Lines keep the order of the input radiators.
				var startMidPoint = pointConverter.ConvertToEquivalentCellMidPoint3(line.StartPoint.ToPoint3());
				var endMidPoint = pointConverter.ConvertToEquivalentCellMidPoint3(line.EndPoint.ToPoint3());
				return new Line3D(startMidPoint.ToPoint3D(), endMidPoint.ToPoint3D());
			})
			.ToList();

			return guideLines;
		}
	}
}
