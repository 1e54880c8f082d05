using BelviLix.AutoDesign.Models.Interfaces;

namespace BelviLix.AutoDesign.Models.Preparations.Interfaces.Services
{
    /// <summary>
    /// Prepares a routing result in place after routing, from the parameter it was made for.
    /// </summary>
    public interface IMADResultPreparationService
    {
        void Prepare(IMADResult result, IMADParameter parameter);
    }
}
