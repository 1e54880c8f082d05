using BelviLix.AutoDesign.Models.Interfaces;

namespace BelviLix.AutoDesign.Models.Preparations.Interfaces.Services
{
    /// <summary>
    /// Cleans the outlines of a parameter's space in place.
    /// </summary>
    public interface IGeometryPreparationService
    {
        void Prepare(IMADParameter parameter);
    }
}
