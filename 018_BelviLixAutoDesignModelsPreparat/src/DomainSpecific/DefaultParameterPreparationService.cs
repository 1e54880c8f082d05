/*
 * Prepares a parameter by running only the shared common preparation, with no domain-specific
 * additions.
 */
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using BelviLix.AutoDesign.Models.Preparations.Interfaces.Services;
using BelviLix.AutoDesign.Models.Extensions;

namespace BelviLix.AutoDesign.Models.Preparations.Services.DomainSpecific
{
    internal class DefaultParameterPreparationService : CommonParameterPreparationService
    {
        public DefaultParameterPreparationService(IGeometryPreparationService geometry, ISpaceOrientationService orientation) : base(geometry, orientation)
        {

        }

        public override void Prepare(IMADParameter parameter)
        {
            // The shared base preparation is the only step here; it uses the geometry and
            // orientation services passed to the constructor.
            base.Prepare(parameter);
        }
    }
}
