using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Preparations.Interfaces.Services;

namespace BelviLix.AutoDesign.Models.Preparations.Services.DomainSpecific
{
    /// <summary>
    /// Turns the routes back from the coordinate system the parameter was oriented to into world coordinates.
    /// </summary>
    internal class RadiatorHeatingResultPreparationService : IMADResultPreparationService
    {
        public RadiatorHeatingResultPreparationService(ISpaceOrientationService orientation)
        {
            Orientation = orientation;
        }

        public ISpaceOrientationService Orientation { get; set; }

        public void Prepare(IMADResult result, IMADParameter parameter)
        {
            Orientation.OrientateResult(result, result.MetaData?.UsedCoordinateSystem2D ?? parameter?.Options?.RouteOptions?.CoordinateSystem2D);
        }
    }
}
