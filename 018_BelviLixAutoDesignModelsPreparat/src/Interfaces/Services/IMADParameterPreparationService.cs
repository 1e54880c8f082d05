using BelviLix.AutoDesign.Models.Interfaces;

namespace BelviLix.AutoDesign.Models.Preparations.Interfaces.Services
{
    /// <summary>
    /// Prepares a routing parameter in place before routing.
    /// </summary>
    public interface IMADParameterPreparationService
    {
        void Prepare(IMADParameter parameter);
    }
}
