/*
 * Lazily creates one shared instance whose constructor builds both prediction services and loads
 * their models, so the first access to Instance bears the loading cost.
 */
namespace BelviLix.AutoDesign.ML.Core.Services;

public class MLPredictionService
{
    private MLPredictionService()
    {
        // Each model is loaded in the constructor, before the instance is stored and returned.
        RadiatorConnections = new RadiatorConnectionsMLPredictionService();
        RadiatorConnections.LoadModel();

        UnderfloorHeating = new UnderfloorHeatingMLPredictionService();
        UnderfloorHeating.LoadModel();
    }

    private static MLPredictionService _Instance;

    public static MLPredictionService Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = new MLPredictionService();

            return _Instance;
        }
    }

    public RadiatorConnectionsMLPredictionService RadiatorConnections { get; }
    public UnderfloorHeatingMLPredictionService UnderfloorHeating { get; }
}
