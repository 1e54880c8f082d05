/*
 * Contract for applying machine-learning predictions to a radiator-connection parameter.
 */
using BelviLix.AutoDesign.Models.Interfaces;

namespace BelviLix.AutoDesign.ML.Service.Interfaces.Services;

public interface IRadiatorConnectionMLServices
{
    void AdjustParameter(IMADParameter parameter);
}
