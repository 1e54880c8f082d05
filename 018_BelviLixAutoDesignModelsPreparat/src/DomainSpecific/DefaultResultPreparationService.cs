using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Preparations.Interfaces.Services;

namespace BelviLix.AutoDesign.Models.Preparations.Services.DomainSpecific
{
    /// <summary>
    /// Adds no domain-specific step; the result keeps the metadata the caller wrote.
    /// </summary>
    internal class DefaultResultPreparationService : IMADResultPreparationService
    {
        public void Prepare(IMADResult result, IMADParameter parameter)
        {
        }
    }
}
