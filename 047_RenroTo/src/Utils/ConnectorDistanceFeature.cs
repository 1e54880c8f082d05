// Switch of the connector-distance feature: when on, the radiator valve templates get the connection-distance attribute.
namespace RenroTo.Utils
{
    public static class ConnectorDistanceFeature
    {
        public static bool IsEnabled { get; set; }
    }
}
