using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using BelviLix.AutoDesign.Models.Preparations.Enums;

namespace BelviLix.AutoDesign.Models.Preparations.Interfaces.Services
{
    /// <summary>
    /// Turns a parameter's space, and a result, between world coordinates and a routing coordinate system.
    /// </summary>
    public interface ISpaceOrientationService
    {
        void RotateParameter(IMADParameter parameter, IAngle angle, bool clockwise = true);

        void FlipParameterVertically(IMADParameter parameter);

        void FlipParameterHorizontally(IMADParameter parameter);

        ICoordinateSystem2D OrientateParameter(IMADParameter parameter, OrientationReference orientationRef);

        void OrientateParameter(IMADParameter parameter, ICoordinateSystem2D system);

        void OrientateResult(IMADResult result, ICoordinateSystem2D system);
    }
}
