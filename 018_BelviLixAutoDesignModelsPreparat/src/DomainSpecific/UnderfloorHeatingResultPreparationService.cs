using BelviLix.AutoDesign.Models.Preparations.Interfaces.Services;

namespace BelviLix.AutoDesign.Models.Preparations.Services.DomainSpecific
{
    /// <summary>
    /// Underfloor heating results are turned back to world coordinates the same way as radiator heating results.
    /// </summary>
    internal class UnderfloorHeatingResultPreparationService : RadiatorHeatingResultPreparationService
    {
        public UnderfloorHeatingResultPreparationService(ISpaceOrientationService orientation) : base(orientation)
        {
        }
    }
}
