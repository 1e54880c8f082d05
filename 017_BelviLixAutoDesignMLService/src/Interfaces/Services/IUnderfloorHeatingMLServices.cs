/*
 * Contract for adjusting an underfloor-heating parameter from machine-learning predictions.
 */
using BelviLix.AutoDesign.Models.Interfaces;

namespace BelviLix.AutoDesign.ML.Service.Interfaces.Services;

public interface IUnderfloorHeatingMLServices
{
    void AdjustParameter(IMADParameter parameter);
}
