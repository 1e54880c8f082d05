/*
 * Serializes a parameter, runs the underfloor-heating prediction on it and stores the result on
 * parameter.Options.MLMeta. The static constructor registers, once for the type, the conversion
 * that TypeExtensions uses to turn MAD parameters into legacy types.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.ML.Common.Models.UnderfloorHeating;
using BelviLix.AutoDesign.ML.Core.Services;
using BelviLix.AutoDesign.ML.Core.Utils;
using BelviLix.AutoDesign.ML.Service.Interfaces.Services;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using Newtonsoft.Json;

namespace BelviLix.AutoDesign.ML.Service.Services;

public class UnderfloorHeatingMLServices : IUnderfloorHeatingMLServices
{
    #region Public
    static UnderfloorHeatingMLServices()
    {
        // The static constructor runs before the first instance is created or any static member is
        // used, so the hook is set before any AdjustParameter call.
        TypeExtensions.SetMADParameterToLegacyConversionMethod(Convert);

        static dynamic Convert(object obj, Type type)
        {
            // ITypeConversionServices is resolved on each conversion, so it only needs to be
            // registered before the first conversion, not before this constructor runs.
            return DIContainer.Instance.Resolve<ITypeConversionServices>().Convert(obj, type);
        }
    }

    public void AdjustParameter(IMADParameter parameter)
    {
        string parameterString = JsonConvert.SerializeObject(parameter);
        var result = Predictions.GetPrediction(parameterString);
        parameter.Options.MLMeta = result;
        ApplyPrediction(parameter, result);
    }
    #endregion
    #region Private

    private void ApplyPrediction(IMADParameter parameter, RoutingParameters mlValues)
    {
    }

    #region Injections
    private UnderfloorHeatingMLPredictionService Predictions => MLPredictionService.Instance.UnderfloorHeating;
    #endregion

    #endregion
}
