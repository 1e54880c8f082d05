/*
 * Serializes the whole parameter with Newtonsoft.Json and sends it to the radiator-connection
 * prediction service. The returned RoutingParameters are stored on parameter.Options.MLMeta, then
 * per-room-type costs are copied from them onto room weights.
 */
using BelviLix.AutoDesign.ML.Common.Models.RadiatorConnections;
using BelviLix.AutoDesign.ML.Core.Services;
using BelviLix.AutoDesign.ML.Service.Interfaces.Services;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using Newtonsoft.Json;

namespace BelviLix.AutoDesign.ML.Service.Services;

public class RadiatorConnectionMLServices : IRadiatorConnectionMLServices
{
    #region Public

    public void AdjustParameter(IMADParameter parameter)
    {
        string parameterString = JsonConvert.SerializeObject(parameter);
        var result = Predictions.GetPrediction(parameterString);
        parameter.Options.MLMeta = result;
        ApplyRoomCosts(parameter, result);
    }
    #endregion
    #region Private

    private void ApplyRoomCosts(IMADParameter parameter, RoutingParameters mlValues)
    {
        // With no space or no room list, only MLMeta is set on the parameter.
        if (parameter.Space?.Rooms == null)
            return;

        foreach (var room in parameter.Space.Rooms)
        {
            if (room is not IWeighable weighable)
                continue;

            // The cost is found by property name, e.g. a room whose Type prints as Kitchen reads
            // KitchenCost; a type with no matching property is skipped.
            var predictionProperty = typeof(RoutingParameters)
                .GetProperty($"{room.Type}Cost");

            if (predictionProperty == null)
                continue;

            var predictedCost = predictionProperty.GetValue(mlValues);

            if (predictedCost != null)
            {
                // Only int, float and double values are applied; a double such as 2.75 is narrowed
                // to float, and any other type leaves the weight unchanged.
                switch (predictedCost)
                {
                    case int i:
                        weighable.Weight = i;
                        break;
                    case float f:
                        weighable.Weight = f;
                        break;
                    case double d:
                        weighable.Weight = (float)d;
                        break;
                }
            }
        }
    }

    #region Injections
    private RadiatorConnectionsMLPredictionService Predictions => MLPredictionService.Instance.RadiatorConnections;
    #endregion

    #endregion
}
