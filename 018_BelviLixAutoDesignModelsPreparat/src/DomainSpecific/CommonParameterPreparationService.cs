/*
 * Prepares a parameter in two steps: the geometry service acts on it first, then the orientation
 * service orients it against a reference. Subclasses can change that reference, which defaults to
 * room boundaries.
 */
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Preparations.Enums;
using BelviLix.AutoDesign.Models.Preparations.Interfaces.Services;

namespace BelviLix.AutoDesign.Models.Preparations.Services.DomainSpecific;
internal abstract class CommonParameterPreparationService : IMADParameterPreparationService
{
    public CommonParameterPreparationService(IGeometryPreparationService geometry, ISpaceOrientationService orientation)
    {
        Geometry        = geometry;
        Orientation     = orientation;
    }

    /// <summary>
    /// Prepare uses whichever services are assigned when it is called, because either can be
    /// replaced after construction.
    /// </summary>
    public IGeometryPreparationService  Geometry       { get; set; }
    public ISpaceOrientationService     Orientation    { get; set; }

    /// <summary>
    /// Subclasses override this to change the reference passed to OrientateParameter without
    /// overriding Prepare.
    /// </summary>
    public virtual OrientationReference ParameterOrientationRef => OrientationReference.RoomBoundaries;

    public virtual void Prepare(IMADParameter parameter)
    {
        // Geometry runs before orientation on the same parameter instance.
        Geometry.Prepare(parameter);
        Orientation.OrientateParameter(parameter, ParameterOrientationRef);
    }
}
