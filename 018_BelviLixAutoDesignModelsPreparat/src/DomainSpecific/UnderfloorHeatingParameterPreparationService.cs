/*
 * Prepares underfloor heating parameters with the common parameter preparation, oriented by
 * external walls, and can strip a space's obstacles down to its walls.
 */
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Interfaces.Data;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using BelviLix.AutoDesign.Models.Preparations.Enums;
using BelviLix.AutoDesign.Models.Preparations.Interfaces.Services;
using System.Collections.Generic;
using System.Linq;

namespace BelviLix.AutoDesign.Models.Preparations.Services.DomainSpecific
{
	internal class UnderfloorHeatingParameterPreparationService : CommonParameterPreparationService
	{
		public UnderfloorHeatingParameterPreparationService(IGeometryPreparationService geometry,
			ISpaceOrientationService orientation)
			: base(geometry, orientation)
		{
		}

		/// <summary>
		/// Selects external walls as the orientation reference for these parameters.
		/// </summary>
		public override OrientationReference ParameterOrientationRef => OrientationReference.ExternalWalls;

		public override void Prepare(IMADParameter parameter)
		{
			base.Prepare(parameter);
		}

		private void RemoveSpaceRoomObstacles(ISpace space)
		{
			// Only spaces whose obstacle list can be replaced are changed; any other space is left
			// as is.
			if (space is IModifiableFor<IEnumerable<IObstacle>> modifiableSpace)
			{
				// Keeps only wall obstacles, copied into a list so the new value does not lazily
				// read the sequence it replaces.
				var walls = space.Obstacles
					.Where(o => o.IsWall())
					.ToList();
				modifiableSpace.SetNewValueOf(walls);
			}
		}

		private void PrepareWithML(IMADParameter parameter) { }
    }
}
